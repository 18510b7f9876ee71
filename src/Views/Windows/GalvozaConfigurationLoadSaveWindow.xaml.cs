/*
 * This WPF dialog creates, loads, saves, saves under a new name or exports a configuration,
 * depending on the mode string passed to its constructor. The constructor lists the subfolders of
 * the configurations root newest first and fills the configuration type and ECU combo boxes. It
 * then shows only the controls of the requested mode. Each button handler drives the shared
 * Document in a fixed order: it clears the screens, calls the Config and Situation create, load or
 * save methods, reloads the data sources and closes the window. A progress bar advances ten units
 * per step while a handler runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Resources;
using DashEditor.Model;
using Microsoft.Win32;
using DashEditor.Utils;
using System.Xml.Serialization;
using System.Windows.Input;
using DashEditor.Model.Datas;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Interaction logic for GalvozaConfigurationLoadSaveWindow.xaml
    /// </summary>
    public partial class GalvozaConfigurationLoadSaveWindow : Window
    {
        /// <summary>
        /// The shared model that every handler reads and changes; the window receives it from its
        /// caller and only works on it.
        /// </summary>
        private Document _document;
        /// <summary>
        /// Configuration folder names relative to the configurations root, newest first; they fill
        /// the list and are the set a new name must not match, ignoring case.
        /// </summary>
        private List<string> _listeConfigs = new List<string>();
        /// <summary>
        /// The configurations root whose subfolders are the configurations; if enumerating it
        /// throws in the constructor, the catch there logs the error and the remaining setup is
        /// skipped.
        /// </summary>
        private readonly DirectoryInfo directory = new DirectoryInfo(GalvozaPath.PATH_CONFIGS);
        public Dictionary<ushort, string> cbECUVals = new Dictionary<ushort, string>();
        /// <summary>
        /// Replaced in the constructor by the ECU list read from the embedded ECUItems.xml;
        /// btnCreate looks up the chosen ECU's Directory here.
        /// </summary>
        XapListECUItems ECUItems = new XapListECUItems();
        /// <summary>
        /// The owner window, whose font is updated after a load or a save-as.
        /// </summary>
        private MainWindow main;
        /// <summary>
        /// The most recently written configuration folder, or null when the root has no subfolders;
        /// it is preselected in LOAD and FIRST mode.
        /// </summary>
        DirectoryInfo lastConfig;
        /// <summary>
        /// The running progress bar value: it starts at 0 and grows by 10 per step. Create, load
        /// and save-as each call PBProgressgrow ten times, so each ends at 100.
        /// </summary>
        private int PBgrowVal;

        /// <summary>
        /// fromParam picks the mode: NEW, LOAD or FIRST, SAVE, SAVEAS or EXPORT. Any other string
        /// only clears Topmost. Any exception during setup is logged, and the window opens with
        /// whatever was set up before it.
        /// </summary>
        public GalvozaConfigurationLoadSaveWindow(Document docParam, String fromParam, MainWindow mainParam)
        {
            try
            {
                InitializeComponent();
                _document = docParam;
                main = mainParam;
                // The newest folder is the one with the latest LastWriteTime.
                if (directory.GetDirectories().Count() > 0)
                    lastConfig = directory.GetDirectories().OrderByDescending(f => f.LastWriteTime).First();
                _listeConfigs.Clear();
                foreach (String item in directory.GetDirectories().OrderByDescending(f => f.LastWriteTime).Select(dir => dir.FullName).ToList())
                {
                    // This strips the root prefix from the full path. For example, with a root of
                    // C:\Cfg\ and a folder C:\Cfg\Demo, the entry is Demo, the same form that
                    // later handlers append back onto the root.
                    String itemCut = item.Substring(GalvozaPath.PATH_CONFIGS.Length, item.Length - GalvozaPath.PATH_CONFIGS.Length);
                    _listeConfigs.Add(itemCut);
                }
                this.cbConfigList.ItemsSource = _listeConfigs;

                List<String> listeConfigsType = new List<string>();
                // Only sources marked available contribute their type names.
                listeConfigsType.AddRange(_document.ListConfigSettingsSourceItems.Where(x => x.IsAvailable == true).Select(item => item.Type).ToList());
                // Index 0 is a prompt text, and btnCreate refuses to proceed while it is selected.
                listeConfigsType.Insert(0, Application.Current.Resources["ConfigTypeChoiceText"].ToString());
                this.cbConfigType.ItemsSource = listeConfigsType;
                cbConfigType.SelectedIndex = 0;

                // FileMode.Create truncates any existing file, so the embedded ECUItems.xml is
                // written out afresh each time the window opens.
                using (FileStream file = new FileStream(GalvozaPath.PATH_CONFIGS + "\\" + "ECUItems.xml", FileMode.Create))
                {
                    StreamResourceInfo strInfo = Application.GetResourceStream(new Uri("pack://application:,,,/ECUItems.xml"));
                    strInfo.Stream.CopyTo(file);
                }
                
                List<String> listeEcus = new List<string>();
                
                // Index 0 is the prompt and index 1 is "No ECU", followed by the ECUs of ECUItems.xml.
                listeEcus.Insert(0, Application.Current.Resources["EcuTypeChoiceText"].ToString());
                listeEcus.Insert(1, "No ECU");
                // The list is deserialized from the embedded resource itself, not from the copy
                // just written.
                ECUItems = (XapListECUItems)new XmlSerializer(typeof(XapListECUItems)).Deserialize(Application.GetResourceStream(new Uri("pack://application:,,,/ECUItems.xml")).Stream);
                // ECU values start at index 2, after the prompt and "No ECU".
                listeEcus.AddRange(ECUItems.ListECUItems.Select(x => x.Value));
                cbEcuType.ItemsSource = listeEcus;

                cbEcuType.SelectedIndex = 0;

                if (fromParam.Equals("NEW"))
                {
                    this.tbNewConfigText.Visibility = Visibility.Visible;
                    this.btnCreate.Visibility = Visibility.Visible;
                    this.lblCreateConfig.Visibility = Visibility.Visible;
                    this.cbConfigType.Visibility = Visibility.Visible;
                    this.cbEcuType.Visibility = Visibility.Visible;

                    this.cbConfigList.Visibility = Visibility.Hidden;
                    this.btnLoad.Visibility = Visibility.Hidden;
                    this.btnSave.Visibility = Visibility.Hidden;
                    this.btnSaveAs.Visibility = Visibility.Hidden;
                    this.btnExportTo.Visibility = Visibility.Hidden;
                    this.lblConfigSelection.Visibility = Visibility.Hidden;
                    tbNewConfigText.Focus();
                }
                else if (fromParam.Equals("LOAD") || fromParam.Equals("FIRST"))
                {
                    this.tbNewConfigText.Visibility = Visibility.Hidden;
                    this.btnCreate.Visibility = Visibility.Hidden;
                    this.lblCreateConfig.Visibility = Visibility.Hidden;
                    this.cbConfigType.Visibility = Visibility.Hidden;
                    this.cbEcuType.Visibility = Visibility.Hidden;
                    this.lblConfigSelection.Visibility = Visibility.Visible;

                    this.cbConfigList.Visibility = Visibility.Visible;
                    this.btnLoad.Visibility = Visibility.Visible;
                    this.btnSave.Visibility = Visibility.Hidden;
                    this.btnSaveAs.Visibility = Visibility.Hidden;
                    this.btnExportTo.Visibility = Visibility.Hidden;

                    // The folder name is used as the selected item because the list holds names
                    // without the root prefix.
                    if (lastConfig != null)
                    {
                        cbConfigList.SelectedItem = lastConfig.Name;
                    }
                }
                else if (fromParam.Equals("SAVE"))
                {
                    this.tbNewConfigText.Visibility = Visibility.Hidden;
                    this.btnCreate.Visibility = Visibility.Hidden;
                    this.lblCreateConfig.Visibility = Visibility.Hidden;
                    this.cbConfigType.Visibility = Visibility.Hidden;
                    this.cbEcuType.Visibility = Visibility.Hidden;
                    this.lblConfigSelection.Visibility = Visibility.Visible;

                    this.cbConfigList.Visibility = Visibility.Visible;
                    this.btnLoad.Visibility = Visibility.Hidden;
                    this.btnSave.Visibility = Visibility.Visible;
                    this.btnSaveAs.Visibility = Visibility.Hidden;
                    this.btnExportTo.Visibility = Visibility.Hidden;

                    // The current configuration is preselected only when its name is non-empty and
                    // still present among the folders.
                    if (_document.Config._configName != "")
                    {
                        String selectedConfig = _listeConfigs.FirstOrDefault(x => x == _document.Config._configName);
                        if (selectedConfig != null)
                        {
                            cbConfigList.SelectedItem = selectedConfig;
                        }
                    }
                }
                else if (fromParam.Equals("SAVEAS"))
                {
                    this.tbNewConfigText.Visibility = Visibility.Visible;
                    this.btnSaveAs.Visibility = Visibility.Visible;
                    this.lblCreateConfig.Visibility = Visibility.Hidden;
                    this.cbConfigType.Visibility = Visibility.Hidden;
                    this.cbEcuType.Visibility = Visibility.Hidden;
                    this.cbConfigList.Visibility = Visibility.Hidden;
                    this.btnLoad.Visibility = Visibility.Hidden;
                    this.btnSave.Visibility = Visibility.Hidden;
                    this.btnCreate.Visibility = Visibility.Hidden;
                    this.btnExportTo.Visibility = Visibility.Hidden;
                    this.lblConfigSelection.Visibility = Visibility.Hidden;
                }
                else if (fromParam.Equals("EXPORT"))
                {
                    this.tbNewConfigText.Visibility = Visibility.Hidden;
                    this.btnExportTo.Visibility = Visibility.Visible;
                    this.lblCreateConfig.Visibility = Visibility.Hidden;
                    this.cbConfigType.Visibility = Visibility.Hidden;
                    this.cbEcuType.Visibility = Visibility.Hidden;
                    this.cbConfigList.Visibility = Visibility.Hidden;
                    this.btnCreate.Visibility = Visibility.Hidden;
                    this.btnLoad.Visibility = Visibility.Hidden;
                    this.btnSave.Visibility = Visibility.Hidden;
                    this.btnSaveAs.Visibility = Visibility.Hidden;
                    this.lblConfigSelection.Visibility = Visibility.Hidden;
                    this.lblConfigPath.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Any unrecognised mode leaves every control at its XAML visibility and only
                    // turns off Topmost.
                    Topmost = false;
                }
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[GalvozaConfigurationLoadSaveWindow].GalvozaConfigurationLoadSaveWindow() : " + e.Message);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks run in order and the first failure shows its label and stops: empty name,
        /// existing name, prompt still selected, then the name pattern. The empty check is on the
        /// untrimmed text, so a single space passes it and is then rejected by the pattern.
        /// </summary>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            if (tbNewConfigText.Text.Equals(""))
            {
                lblErrorEmptyName.Content = Application.Current.Resources["EmptyNameText"].ToString();
                lblErrorEmptyName.Visibility = Visibility.Visible;
                lblExistingName.Visibility = Visibility.Hidden;
                lblSelectConfigTypeError.Visibility = Visibility.Hidden;
            }
            else if (_listeConfigs.Contains(tbNewConfigText.Text.Trim(), StringComparer.OrdinalIgnoreCase))
            {
                lblExistingName.Visibility = Visibility.Visible;
                lblErrorEmptyName.Visibility = Visibility.Hidden;
                lblSelectConfigTypeError.Visibility = Visibility.Hidden;
            }
            else if (cbConfigType.SelectedIndex == 0 || cbEcuType.SelectedIndex == 0)
            {
                lblExistingName.Visibility = Visibility.Hidden;
                lblErrorEmptyName.Visibility = Visibility.Hidden;
                lblSelectConfigTypeError.Visibility = Visibility.Visible;
            }
            else
            {
                // Only letters, digits and underscores are allowed; for example "My Config" fails
                // on the space. The situation name is set before anything is created.
                if (Regex.IsMatch(tbNewConfigText.Text, "^[a-zA-Z0-9_]+$"))
                {
                    _document.Situation.Name = tbNewConfigText.Text;
                }
                else
                {
                    lblErrorEmptyName.Content = Application.Current.Resources["ConfigNameErrorText"].ToString();
                    lblExistingName.Visibility = Visibility.Hidden;
                    lblSelectConfigTypeError.Visibility = Visibility.Hidden;
                    lblErrorEmptyName.Visibility = Visibility.Visible;
                    return;
                }

                XapECUKeyValueItem currentItemECU = new XapECUKeyValueItem();
                // "No ECU" matches no item, so currentItemECU stays a freshly constructed item and
                // its Directory is whatever that default holds.
                if (ECUItems.ListECUItems.Any(x => x.Value.Equals(cbEcuType.SelectedItem.ToString())))
                {
                    currentItemECU = ECUItems.ListECUItems.First(x => x.Value.Equals(cbEcuType.SelectedItem.ToString()));
                }

                Mouse.OverrideCursor = Cursors.Wait;
                PBProgress.Visibility = System.Windows.Visibility.Visible;
                PBProgressgrow();
                // Screens are cleared before creation so the new configuration does not inherit
                // objects from the previous one.
                _document.ScreenView.RazScreenObjects();
                PBProgressgrow();
                _document.ScreenView.RemoveGraphicObjectsOfAllScreen();
                PBProgressgrow();

                // The configuration is created before the situation, and both receive the same
                // name and ECU text.
                _document.Config.createNewConfiguration(tbNewConfigText.Text, cbEcuType.SelectedItem.ToString(), currentItemECU.Directory, this._document);
                PBProgressgrow();
                PBProgressgrow();
                _document.Situation.createNewSituation(tbNewConfigText.Text, cbConfigType.SelectedItem.ToString(), cbEcuType.SelectedItem.ToString());
                PBProgressgrow();
                PBProgressgrow();
                // The type is assigned again after createNewSituation, so the selected type is
                // what the situation holds afterwards.
                _document.Situation.Type = cbConfigType.SelectedItem.ToString();
                PBProgressgrow();
                // Data sources are reloaded last, once config and situation describe the new
                // configuration.
                _document.LoadDataSourceItems();
                PBProgressgrow();
                PBProgressgrow();
                Mouse.OverrideCursor = null;
                this.Close();
            }
        }

        /// <summary>
        /// With nothing selected, only the error label appears. Otherwise the screens are cleared
        /// and then the situation, configuration and graphics are loaded in that order.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            if (cbConfigList.SelectedValue == null)
            {
                lblSelectConfigError.Visibility = Visibility.Visible;
            }
            else
            {
                PBProgress.Visibility = System.Windows.Visibility.Visible;
                PBProgressgrow();
                PBProgressgrow();
                Mouse.OverrideCursor = Cursors.Wait;

                // This sets the shared situation path from the chosen name: for Demo it is root +
                // Demo\Demo_Situation.xml. It is set before the situation load.
                GalvozaPath.PATH_SITUATION = GalvozaPath.PATH_CONFIGS + cbConfigList.SelectedValue.ToString() + @"\" + cbConfigList.SelectedValue.ToString() + "_Situation.xml";

                PBProgressgrow();
                _document.ScreenView.RazScreenObjects();
                PBProgressgrow();
                _document.ScreenView.RemoveGraphicObjectsOfAllScreen();
                PBProgressgrow();
                _document.Situation.loadConfiguration();
                PBProgressgrow();
                // The configuration load comes after the situation load because it takes the ECU
                // type that the situation load has just read.
                _document.Config.loadConfiguration(cbConfigList.SelectedValue.ToString(), _document.Situation.ecuType, _document, false);
                PBProgressgrow();
                // Graphic components are loaded only after the configuration is in place.
                _document.Situation.loadGraphicComponents();
                PBProgressgrow();
                main.updateFont(_document.Situation.CurrentConfigFontFamily);
                PBProgressgrow();
                _document.LoadDataSourceItems();
                PBProgressgrow();
                Mouse.OverrideCursor = null;
                this.Close();
            }
        }

        /// <summary>
        /// When no configuration is selected, nothing happens and the window stays open. Otherwise
        /// the current content is written under the selected name, which may differ from the one
        /// last loaded.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (cbConfigList.SelectedValue != null)
            {
                Mouse.OverrideCursor = Cursors.Wait;

                _document.Config.saveConfiguration(cbConfigList.SelectedValue.ToString(), _document.Situation.ecuType, _document);
                // Situation.Name is set to the selected name before the situation is saved.
                _document.Situation.Name = cbConfigList.SelectedValue.ToString();
                _document.Situation.saveConfiguration();

                Mouse.OverrideCursor = null;
                this.Close();
            }
        }

        /// <summary>
        /// The name checks mirror btnCreate without the type check. The current configuration is
        /// then saved under its old name and its folder tree is copied to the new name. Files are
        /// renamed, the copy is loaded, its background paths are rewritten, and it is saved and
        /// loaded again.
        /// </summary>
        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (tbNewConfigText.Text.Equals(""))
            {
                lblErrorEmptyName.Content = Application.Current.Resources["EmptyNameText"].ToString();
                lblErrorEmptyName.Visibility = Visibility.Visible;
                lblExistingName.Visibility = Visibility.Hidden;
                lblSelectConfigTypeError.Visibility = Visibility.Hidden;
            }
            else if (_listeConfigs.Contains(tbNewConfigText.Text.Trim(), StringComparer.OrdinalIgnoreCase))
            {
                lblExistingName.Visibility = Visibility.Visible;
                lblErrorEmptyName.Visibility = Visibility.Hidden;
                lblSelectConfigTypeError.Visibility = Visibility.Hidden;
            }
            else
            {
                if (Regex.IsMatch(tbNewConfigText.Text, "^[a-zA-Z0-9_]+$"))
                {
                    _document.Situation.Name = tbNewConfigText.Text;
                }
                else
                {
                    lblErrorEmptyName.Content = Application.Current.Resources["ConfigNameErrorText"].ToString();
                    lblExistingName.Visibility = Visibility.Hidden;
                    lblSelectConfigTypeError.Visibility = Visibility.Hidden;
                    lblErrorEmptyName.Visibility = Visibility.Visible;
                    return;
                }

                Mouse.OverrideCursor = Cursors.Wait;
                PBProgress.Visibility = System.Windows.Visibility.Visible;
                PBProgressgrow();

                // The old name comes from the configuration in memory, not from the list
                // selection.
                String oldConfigurationName = this._document.Config._configName;
                String newConfigurationName = tbNewConfigText.Text;

                String oldConfigurationDirectory = GalvozaPath.PATH_CONFIGS + oldConfigurationName;
                String newConfigurationDirectory = GalvozaPath.PATH_CONFIGS + newConfigurationName;
                PBProgressgrow();
                // Saving first makes the copy include edits not yet written to disk.
                _document.Config.saveConfiguration(oldConfigurationName, _document.Situation.ecuType, _document);
                _document.Situation.Name = oldConfigurationName;
                _document.Situation.saveConfiguration();
                PBProgressgrow();
                //Now Create all of the directories
                foreach (string dirPath in Directory.GetDirectories(oldConfigurationDirectory, "*", SearchOption.AllDirectories))
                    Directory.CreateDirectory(dirPath.Replace(oldConfigurationDirectory, newConfigurationDirectory));
                PBProgressgrow();
                //Copy all the files & Replaces any files with the same name
                foreach (string filePath in Directory.GetFiles(oldConfigurationDirectory, "*.*", SearchOption.AllDirectories))
                    File.Copy(filePath, filePath.Replace(oldConfigurationDirectory, newConfigurationDirectory), true);

                PBProgressgrow();
                // Copied files still carry the old name and are renamed one by one. A file the
                // configuration lacks (an encrypted one has its data and CAN files as .galvoza
                // only) is left out, so the other renames and the rewrite of the situation text
                // still run.
                void RenameIfThere(string fromParam, string toParam)
                {
                    if (File.Exists(fromParam))
                        File.Move(fromParam, toParam);
                }
                try
                {
                    // An exception in any rename ends the rest of this block, including the
                    // situation rewrite below.
                    RenameIfThere(newConfigurationDirectory + @"\Diags\" + oldConfigurationName + ".xml", newConfigurationDirectory + @"\Diags\" + newConfigurationName + ".xml");
                    RenameIfThere(newConfigurationDirectory + @"\Leds\" + oldConfigurationName + ".xml", newConfigurationDirectory + @"\Leds\" + newConfigurationName + ".xml");
                    RenameIfThere(newConfigurationDirectory + @"\Leds\" + oldConfigurationName + "_b.xml", newConfigurationDirectory + @"\Leds\" + newConfigurationName + "_b.xml");
                    RenameIfThere(newConfigurationDirectory + @"\Leds\" + oldConfigurationName + "_Led_Act.xml", newConfigurationDirectory + @"\Leds\" + newConfigurationName + "_Led_Act.xml");
                    RenameIfThere(newConfigurationDirectory + @"\" + oldConfigurationName + "_Situation" + ".xml", newConfigurationDirectory + @"\" + newConfigurationName + "_Situation" + ".xml");
                    RenameIfThere(newConfigurationDirectory + @"\Diags\AlertMsg\" + oldConfigurationName + ".xml", newConfigurationDirectory + @"\Diags\AlertMsg\" + newConfigurationName + ".xml");
                    RenameIfThere(newConfigurationDirectory + @"\Diags\Enumerations\" + oldConfigurationName + ".xml", newConfigurationDirectory + @"\Diags\Enumerations\" + newConfigurationName + ".xml");
                    // If the situation file was not renamed, this read throws and the remaining
                    // steps of this block are skipped.
                    String situationText = File.ReadAllText(newConfigurationDirectory + @"\" + newConfigurationName + @"_Situation.xml");
                    // Only the situation's own name is replaced: it is the last <Name> of the file,
                    // written after the screens. The background paths are renamed below.
                    situationText = new Regex("<Name>" + Regex.Escape(oldConfigurationName) + "</Name>", RegexOptions.RightToLeft).Replace(situationText, "<Name>" + newConfigurationName + "</Name>", 1);
                    File.WriteAllText(newConfigurationDirectory + @"\" + newConfigurationName + @"_Situation.xml", situationText);
                    RenameIfThere(newConfigurationDirectory + @"\Data\" + oldConfigurationName + ".xml", newConfigurationDirectory + @"\Data\" + newConfigurationName + ".xml");
                    RenameIfThere(newConfigurationDirectory + @"\" + oldConfigurationName + ".xml", newConfigurationDirectory + @"\" + newConfigurationName + ".xml");
                }
                catch (Exception) { }
                PBProgressgrow();
                try
                {
                    // This is a separate try block, so the .galvoza renames are still attempted
                    // when an XML rename above has failed.
                    RenameIfThere(newConfigurationDirectory + @"\Data\" + oldConfigurationName + ".galvoza", newConfigurationDirectory + @"\Data\" + newConfigurationName + ".galvoza");
                    RenameIfThere(newConfigurationDirectory + @"\" + oldConfigurationName + ".galvoza", newConfigurationDirectory + @"\" + newConfigurationName + ".galvoza");
                }
                catch (Exception) { }

                PBProgressgrow();
                // Screens are cleared before the copy is loaded, so objects of the old
                // configuration do not remain.
                _document.ScreenView.RazScreenObjects();
                _document.ScreenView.RemoveGraphicObjectsOfAllScreen();
                PBProgressgrow();
                // Here the configuration load comes before the situation load and uses the ECU
                // type of the situation still in memory, which the copy shares.
                _document.Config.loadConfiguration(newConfigurationName, _document.Situation.ecuType, this._document, false);
                _document.Situation.loadConfiguration();
                PBProgressgrow();
                // Background paths that begin with the old name and a backslash get the new name
                // as prefix. For example Demo\img\a.png becomes Demo2\img\a.png; other paths stay
                // unchanged.
                foreach (GalvozaScreenThumbnail screen in this._document.Situation.ScreenList)
                {
                    String imagePath = screen.BackgroundImage;
                    if (imagePath.StartsWith(oldConfigurationName + @"\"))
                        imagePath = newConfigurationName + imagePath.Substring(oldConfigurationName.Length);
                    screen.BackgroundImage = imagePath;
                }

                // Saving writes the rewritten paths to disk. Reloading and loading graphics then
                // rebuild the screens from them.
                this._document.Situation.saveConfiguration();
                this._document.Situation.loadConfiguration();
                this._document.Situation.loadGraphicComponents();
                main.updateFont(_document.Situation.CurrentConfigFontFamily);
                PBProgressgrow();
                Mouse.OverrideCursor = null;
                this.Close();
            }
        }

        /// <summary>
        /// This zips the current configuration's folder to the file chosen in the dialog. A
        /// cancelled dialog only closes the window. Any failure shows an error message, and the
        /// window closes in both cases.
        /// </summary>
        private void btnExportTo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.DefaultExt = ".zip";
                // ShowDialog returns a nullable bool, so both false and null count as cancel.
                if (saveFileDialog.ShowDialog() == true)
                {
                    // CreateFromDirectory throws if the target file already exists. The dialog has
                    // already asked to replace an existing file, so that file goes first.
                    File.Delete(saveFileDialog.FileName);
                    ZipFile.CreateFromDirectory(
                             GalvozaPath.PATH_CONFIGS + _document.Config._configName,
                             saveFileDialog.FileName);
                }
            }
            catch (Exception)
            {
                Mouse.OverrideCursor = null;
                MessageBox.Show(Application.Current.Resources["ErrorExportText"].ToString());
            }
            Mouse.OverrideCursor = null;
            this.Close();
        }

        /// <summary>
        /// This also runs when the constructor sets SelectedItem, so a preselected configuration
        /// shows its type as soon as the window opens.
        /// </summary>
        private void cbConfigList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This shows the type of the selected configuration by reading its situation file. A
            // missing or malformed file shows no type.
            try
            {
                XmlSerializer SerializerSituation = new XmlSerializer(typeof(Situation));
                StreamReader reader = new StreamReader(GalvozaPath.PATH_CONFIGS + this.cbConfigList.SelectedItem + @"\" + this.cbConfigList.SelectedItem + "_Situation.xml", false);
                Situation situation = (Situation)SerializerSituation.Deserialize(reader);
                reader.Close();
                lblCurrentConfigType.Content = situation.Type;
            }
            catch (Exception ex)
            {
                lblCurrentConfigType.Content = "";
                GalvozaLogger.Log("[GalvozaConfigurationLoadSaveWindow].cbConfigList_SelectionChanged() : " + ex.Message);
            }
        }

        /// <summary>
        /// Called from the UI thread at Background priority, Invoke first runs queued work of
        /// higher priority, such as rendering. This lets the bar repaint while a long handler still
        /// holds the thread.
        /// </summary>
        private void PBProgressgrow()
        {
            this.PBgrowVal = this.PBgrowVal + 10;

            this.PBProgress.Dispatcher.Invoke(() => this.PBProgress.Value = PBgrowVal, System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
