/*
 * Drives a dialog that either imports a first-generation configuration folder into a new named
 * configuration under the user's Documents folder, or, when opened with "ARCHIVE", copies the open
 * configuration's folder tree into a folder the user picks. The browse handler fills PathV1 and
 * nameConfV1 from the chosen folder, and the import button reads them, so a folder must be browsed
 * before the button does any work. Import runs the ImportV1 loaders for the data, screen and CAN,
 * LED and diag files in turn. It then reloads the document from the new configuration, advancing
 * the progress bar by ten after each step.
 */
using DashEditor.Model.Import;
using DashEditor.Utils;
using System.Windows;
using System.Windows.Input;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Logique d'interaction pour ImportV1Window.xaml
    /// </summary>
    public partial class ImportV1Window : Window
    {
        private DashEditor.Model.Document _document;
        private string _fromParam;
        /// <summary>
        /// Progress value. Each PBImportgrow call adds 10, and a full import makes ten calls, so
        /// the bar ends at 100.
        /// </summary>
        int PBImportVal;
        MainWindow main;
        /// <summary>
        /// Folder picked in the browse dialog. It stays empty until a folder is accepted, so
        /// Directory.Exists fails on it and the import shows lblErrorNameV1.
        /// </summary>
        string PathV1 = "";
        /// <summary>
        /// Last segment of PathV1, used as the file name of the source XML files. For example,
        /// C:\Old\MyConf gives MyConf.
        /// </summary>
        string nameConfV1 = "";

        public ImportV1Window(DashEditor.Model.Document documentParam, MainWindow mainParam, string fromParam)
        {
            _document = documentParam;
            main = mainParam;
            _fromParam = fromParam;
            InitializeComponent();

            // Only the exact string "ARCHIVE" selects archive mode. Any other value leaves the
            // dialog in import mode with the new-name field visible.
            if (_fromParam.Equals("ARCHIVE"))
            {
                lblConfgV2.Visibility = Visibility.Hidden;
                tbConfigV2Text.Visibility = Visibility.Hidden;
                lblConfgV2Name.Visibility = Visibility.Hidden;
                lblConfgV1Name.Content = Application.Current.Resources["ArchiveFolderChoiceText"].ToString();
                btnImport.Content = Application.Current.Resources["ArchiveText"].ToString();
                lblNameWindow.Content = Application.Current.Resources["ArchiveWindowName"].ToString();
            }
        }

        /// <summary>
        /// Initialisation du Chargement des données en fonction du fichier XML et de la cible choisie
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Import_Click(object sender, RoutedEventArgs e)
        {
            string XML_NameV2 = tbConfigV2Text.Text;
            // The import target is Documents\XAP DATA\DashEditor2\Configs\<name>. The name is
            // used as typed, so a name with surrounding spaces fails the pattern below.
            string PathV2 = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\XAP DATA\DashEditor2\Configs\" + XML_NameV2;

            Mouse.OverrideCursor = Cursors.Wait;

            // Archive mode copies the open configuration folder into <chosen folder>\<config
            // name>, overwriting files already there. If the chosen path does not exist, it copies
            // nothing and still closes the window.
            if (_fromParam.Equals("ARCHIVE"))
            {
                if (Directory.Exists(PathV1))
                {
                    string configPath = GalvozaPath.PATH_CONFIGS+_document.Config._configName;
                    string archivePath = PathV1+@"\"+ _document.Config._configName;
                    // Directories are created first so that each File.Copy below finds its
                    // destination folder.
                    foreach (string dirPath in Directory.GetDirectories(configPath, "*", SearchOption.AllDirectories))
                    {
                        // Replace swaps every occurrence of configPath inside the string, not only
                        // the leading prefix.
                        Directory.CreateDirectory(dirPath.Replace(configPath, archivePath));
                    }

                    foreach (string filePath in Directory.GetFiles(configPath, "*.*", SearchOption.AllDirectories))
                    {
                        File.Copy(filePath, filePath.Replace(configPath, archivePath), true);
                    }
                }
                Mouse.OverrideCursor = null;
                Close();
                return;
            }

            // The folder check and the name check are made separately so both error labels can
            // show at once. The import itself is gated by the combined test further down.
            if (Directory.Exists(PathV1) == false || nameConfV1 == "")
            {
                lblErrorNameV1.Visibility = Visibility.Visible;
            }
            else
            {
                lblErrorNameV1.Visibility = Visibility.Hidden;
            }

            if (!Regex.IsMatch(tbConfigV2Text.Text, @"^[a-zA-Z0-9_]+$"))
            {
                lblErrorNameV2.Visibility = Visibility.Visible;
            }
            else if (XML_NameV2 == "")
            {
                lblErrorEmptyNameV2.Visibility = Visibility.Visible;
            }
            else if (Directory.Exists(PathV2) == true)
            {
                lblErrorNameUsedV2.Visibility = Visibility.Visible;
            }
            else
            {
                lblErrorNameUsedV2.Visibility = Visibility.Hidden;
                lblErrorEmptyNameV2.Visibility = Visibility.Hidden;
                lblErrorNameV2.Visibility = Visibility.Hidden;
                tbConfigV2Text.Text.Trim();
                XML_NameV2.Trim();
            }

            // Every condition is tested again here because the checks above only set label
            // visibility and do not stop execution.
            if (Directory.Exists(PathV1) == true && Directory.Exists(PathV2) == false && nameConfV1 != "" && XML_NameV2 != "" && Regex.IsMatch(tbConfigV2Text.Text, @"^[a-zA-Z0-9_]+$"))
            {
                lblErrorNameUsedV2.Visibility = Visibility.Hidden;
                lblErrorEmptyNameV2.Visibility = Visibility.Hidden;
                lblErrorNameV2.Visibility = Visibility.Hidden;

                PBImport.Visibility = Visibility.Visible;
                lblNameWindow.Content = Application.Current.Resources["ImportDE1inprogress"].ToString();
                btnImport.IsEnabled = false;
                btnClose.IsEnabled = false;
                Mouse.OverrideCursor = Cursors.Wait;
                ImportV1 importV1 = new ImportV1(XML_NameV2, _document);

                PBImportgrow();
                // Each loader reads a file named after the source folder and writes one named
                // after the new configuration. For example, <PathV1>\Data\MyConf.xml is read into
                // <PathV2>\Data\<new name>.xml.
                importV1.LoadDataTableDE1(PathV1 + @"\Data\" + nameConfV1 + ".xml", PathV2 + @"\Data\" + XML_NameV2 + ".xml");

                PBImportgrow();

                // The screen and CAN configuration file sits at the root of the source folder, not
                // in a subfolder.
                importV1.LoadScreenAndCanConfigurationDE1(PathV1 + @"\" + nameConfV1 + ".xml", nameConfV1, XML_NameV2);

                PBImportgrow();

                importV1.LoadLedTableDE1(PathV1 + @"\Leds\" + nameConfV1 + ".xml", PathV2 + @"\Leds\" + XML_NameV2 + ".xml");

                PBImportgrow();

                importV1.LoadDiagTableDE1(PathV1 + @"\Diags\" + nameConfV1 + ".xml", PathV2 + @"\Diags\" + XML_NameV2 + ".xml");

                PBImportgrow();
                // The situation path must point at the new configuration before
                // Situation.loadConfiguration reads it below.
                GalvozaPath.PATH_SITUATION = GalvozaPath.PATH_CONFIGS + XML_NameV2 + @"\" + XML_NameV2 + "_Situation.xml";

                PBImportgrow();
                // Screen objects and graphic objects of every screen are cleared before the new
                // configuration is loaded into the document.
                _document.ScreenView.RazScreenObjects();
                _document.ScreenView.RemoveGraphicObjectsOfAllScreen();
                PBImportgrow();
                _document.Situation.loadConfiguration();
                _document.Config.loadConfiguration(XML_NameV2, "No ECU", _document, false);
                PBImportgrow();

                _document.Situation.loadGraphicComponents();
                // The font is applied only after the situation has been loaded, because its font
                // family is read from there.
                main.updateFont(_document.Situation.CurrentConfigFontFamily);

                PBImportgrow();

                _document.LoadDataSourceItems();

                // Errors collected by the loaders are reported only after the document has been
                // fully reloaded.
                importV1.ErrorDisplay();


                PBImportgrow();

                Mouse.OverrideCursor = null;
                this.Close();
            }
            else
            {
                // Validation failed, so the cursor is restored and the window stays open for the
                // user to correct the inputs.
                Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// Activation de la fermeture de l'interface
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (_fromParam.Equals("ARCHIVE"))
            {
                folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = folderBrowserDialog.SelectedPath;
                    // Takes the text after the last backslash as the configuration name, which
                    // also prefills the new-name box.
                    nameConfV1 = path.Substring(path.LastIndexOf('\\') + 1, path.Length - (path.LastIndexOf('\\') + 1));
                    PathV1 = folderBrowserDialog.SelectedPath;
                    tbConfigV2Text.Text = nameConfV1;

                    tbConfigV1Text.Text = folderBrowserDialog.SelectedPath;
                }
                return;
            }
            folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // A source folder is accepted only if it holds all nine expected subfolders.
                if (Directory.Exists(folderBrowserDialog.SelectedPath + @"\Backgrounds") == true
                    && Directory.Exists(folderBrowserDialog.SelectedPath + @"\Configs") == true
                    && Directory.Exists(folderBrowserDialog.SelectedPath + @"\Data") == true
                    && Directory.Exists(folderBrowserDialog.SelectedPath + @"\Diags") == true
                    && Directory.Exists(folderBrowserDialog.SelectedPath + @"\Fonts") == true
                    && Directory.Exists(folderBrowserDialog.SelectedPath + @"\Imgs") == true
                    && Directory.Exists(folderBrowserDialog.SelectedPath + @"\Leds") == true
                    && Directory.Exists(folderBrowserDialog.SelectedPath + @"\Canvas") == true
                    && Directory.Exists(folderBrowserDialog.SelectedPath + @"\Masks") == true)
                {
                    string path = folderBrowserDialog.SelectedPath;
                    nameConfV1 = path.Substring(path.LastIndexOf('\\') + 1, path.Length - (path.LastIndexOf('\\') + 1));
                    PathV1 = folderBrowserDialog.SelectedPath;
                    lblErrorNameV1.Visibility = Visibility.Hidden;
                    tbConfigV1Text.Text = folderBrowserDialog.SelectedPath;
                    tbConfigV2Text.Text = nameConfV1;
                }
                else
                {
                    // On rejection the path is still shown, but PathV1 and nameConfV1 keep their
                    // previous values.
                    lblErrorNameV1.Visibility = Visibility.Visible;
                    tbConfigV1Text.Text = folderBrowserDialog.SelectedPath;
                }
            }
        }

        private void PBImportgrow()
        {
            this.PBImportVal = PBImportVal + 10;
            // Invoking at Background priority lets the bar repaint between the import steps, which
            // run synchronously on the UI thread.
            PBImport.Dispatcher.Invoke(() => PBImport.Value = PBImportVal, System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
