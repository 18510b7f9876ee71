/*
 * Moves configurations and files between the editor's configuration folders and a chosen removable
 * drive; fromParam picks the operation. CONFIG writes the open configuration, GPS and LAP write
 * one binary file each, IMPORT copies a configuration from the drive under a new name, XAPSEND
 * mirrors a chosen folder, and any other value copies one chosen file. CheckUSBDeviceConnected
 * stores the matching drive's root in chemin, from which every operation builds its paths, so it
 * runs first. GetSetFilenames fills the copy modes' source and destination. Images pass between
 * BMP and RGB565 .dat files through the shared bitmap_565 buffer.
 */
using MahApps.Metro.Controls.Dialogs;
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Serialization;
using DashEditor.Model;
using DashEditor.Model.Graphics;
using DashEditor.Utils;
using Microsoft.Win32;
using System.Diagnostics;
using System.Reflection;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Logique d'interaction pour GalvozaUsbWindow.xaml
    /// </summary>
    public partial class GalvozaUsbWindow : Window
    {

        /// <summary>
        /// The open configuration: it is read when exporting, and saved, replaced and reloaded when
        /// importing.
        /// </summary>
        private DashEditor.Model.Document _doc;
        /// <summary>
        /// Grows by 10 per PBProgressgrow call and is never reset, so a second run in the same
        /// window starts above 100.
        /// </summary>
        private int PBgrowVal = 0;
        /// <summary>
        /// Drive root with its trailing separator, such as "E:\", or empty until a drive has
        /// matched. Some paths append "Configs\\..." straight after it, others "\\Data", which
        /// gives a doubled separator that Windows paths tolerate. When no drive matches, it keeps
        /// its last value.
        /// </summary>
        private string chemin = "";
        private string _fromParam = "";
        /// <summary>
        /// For XAPSEND both fields hold folders; for the other copy modes they hold files. The send
        /// handler requires both to be non-empty.
        /// </summary>
        private string fileNameSource = "";
        private string fileNameDest = "";

        /// <summary>
        /// The combo uses the same "label mounted on root" format that CheckUSBDeviceConnected
        /// splits, and only ready removable drives are listed.
        /// </summary>
        public GalvozaUsbWindow(DashEditor.Model.Document docParam, string fromParam)
        {
            InitializeComponent();
            this._doc = docParam;
            _fromParam = fromParam;

            DriveInfo[] allDrives = DriveInfo.GetDrives();

            // clear old usb key list
            comboBoxUsbDevices.Items.Clear();

            foreach (DriveInfo d in allDrives)
            {
                if (d.DriveType == DriveType.Removable && d.IsReady)
                {
                    comboBoxUsbDevices.Items.Add(d.VolumeLabel + " mounted on " + d.RootDirectory.Root.ToString());
                }
            }

            // Modes that build their own content on the drive hide the file chooser. IMPORT also
            // shows the box for the new configuration name and relabels the send button.
            if (fromParam.Equals("CONFIG") || fromParam.Equals("GPS") || fromParam.Equals("LAP") || fromParam.Equals("IMPORT"))
            {
                btnChooseFile.Visibility = Visibility.Hidden;
                lblOpenFile.Visibility = Visibility.Hidden;

                if (fromParam.Equals("IMPORT"))
                {
                    lblNewConfigText.Visibility = Visibility.Visible;
                    tbNewConfigText.Visibility = Visibility.Visible;
                    btnSendToUsbDevice.Content = Application.Current.Resources["ImportText"].ToString();
                }
            }
        }

        /// <summary>
        /// Dispatches on _fromParam. Before calling an operation, it sets the error label's text
        /// where that operation's catch only makes the label visible.
        /// </summary>
        private void btnSendToUsbDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.comboBoxUsbDevices.SelectedItem == null)
                {
                    lblErrorUsbExport.Content = Application.Current.Resources["NoUSBSelectedErrorText"].ToString();
                    lblErrorUsbExport.Visibility = Visibility.Visible;
                }
                else
                {
                    // The text is set first because ImportFromUsbDevice's catch shows the label
                    // without changing its content.
                    if (_fromParam.Equals("IMPORT"))
                    {
                        lblErrorUsbExport.Content = Application.Current.Resources["ErrorUsbImportText"].ToString();
                        lblNewConfigText.Visibility = Visibility.Visible;
                        tbNewConfigText.Visibility = Visibility.Visible;
                        ImportFromUsbDevice();
                    }
                    else
                    {
                        if (_fromParam.Equals("CONFIG") || _fromParam.Equals("GPS") || _fromParam.Equals("LAP"))
                        {
                            // As for the import, SendToDashOperation's catch only shows the label,
                            // so the text set here is what appears.
                            lblErrorUsbExport.Content = Application.Current.Resources["ErrorUsbExportText"].ToString();
                            SendToUsbDevice();
                        }
                        else
                        {
                            // The copy maps each path by replacing the source folder with the
                            // destination. With source C:\Cfg\Dash and destination E:\,
                            // C:\Cfg\Dash\Leds\a.xml becomes E:\\Leds\a.xml. Replace acts on every
                            // occurrence of the source text in a path, and files that already
                            // exist are overwritten.
                            if (_fromParam.Equals("XAPSEND"))
                            {
                                // OK
                                if (fileNameSource != "" && fileNameDest != "")
                                {
                                    // The copy runs on the UI thread; if it throws, the outer
                                    // catch resets the wait cursor.
                                    Mouse.OverrideCursor = Cursors.Wait;

                                    //Now Create all of the directories
                                    foreach (string dirPath in Directory.GetDirectories(fileNameSource, "*",
                                        SearchOption.AllDirectories))
                                        Directory.CreateDirectory(dirPath.Replace(fileNameSource, fileNameDest));

                                    //Copy all the files & Replaces any files with the same name
                                    foreach (string filePath in Directory.GetFiles(fileNameSource, "*.*",
                                        SearchOption.AllDirectories))
                                        File.Copy(filePath, filePath.Replace(fileNameSource, fileNameDest), true);

                                    lblErrorUsbExport.Visibility = Visibility.Hidden;
                                    lblSuccessUsbExport.Visibility = Visibility.Visible;
                                    Mouse.OverrideCursor = null;
                                }
                                else
                                {
                                    lblErrorUsbExport.Content = Application.Current.Resources["NoFileSelectedForExportText"].ToString();
                                    lblErrorUsbExport.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                // Copies the single file chosen in GetSetFilenames;
                                // FileMode.Create truncates a file already at the destination. For
                                // LICENCE and FIRMWARE the destination folder was already deleted
                                // and recreated when the file was chosen.
                                if (fileNameSource != "" && fileNameDest != "")
                                {
                                    using (FileStream sourceStream = new FileStream(fileNameSource, FileMode.Open))
                                    {
                                        using (FileStream destinationStream = new FileStream(fileNameDest, FileMode.Create))
                                        {
                                            sourceStream.CopyTo(destinationStream);
                                        }
                                    }
                                    lblErrorUsbExport.Visibility = Visibility.Hidden;
                                    lblSuccessUsbExport.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    lblErrorUsbExport.Content = Application.Current.Resources["NoFileSelectedForExportText"].ToString();
                                    lblErrorUsbExport.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failed copy to the drive is shown as a failed export.
                Mouse.OverrideCursor = null;
                // This catch covers the copy modes; the import and the configuration export handle
                // their own exceptions.
                lblErrorUsbExport.Content = Application.Current.Resources["ErrorUsbExportText"].ToString();
                lblErrorUsbExport.Visibility = Visibility.Visible;
                lblSuccessUsbExport.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The steps run in this order: check the name, save the open configuration, read the
        /// drive's original name and its situation, refuse an unavailable type, copy the drive into
        /// a new configuration folder, turn .dat images back into .bmp, rename files from the
        /// original name to the new one, then load, fix and save the new situation. Any throw stops
        /// at the step reached, leaving what was already copied or renamed in place.
        /// </summary>
        private void ImportFromUsbDevice()
        {
            try
            {
                PBProgress.Visibility = Visibility.Visible;
                PBProgressgrow();

                // check is any text present
                if (tbNewConfigText.Text.Equals(""))
                {
                    // An empty name stops the import; the progress bar stays where it is.
                    this.lblNewConfigText.Content = Application.Current.Resources["EmptyNameText"].ToString();
                    this.lblNewConfigText.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // trouver tous les anciens noms
                    List<string> oldNameList = new List<string>();
                    // Each subfolder of PATH_CONFIGS is one existing configuration.
                    string[] dirs = Directory.GetDirectories(GalvozaPath.PATH_CONFIGS);
                    oldNameList.Clear();
                    PBProgressgrow();

                    // With PATH_CONFIGS ending in a separator, as the paths built below assume,
                    // "...\Configs\Kart" gives "Kart".
                    foreach (string subdir in dirs)
                    {
                        //extract name of the config
                        string configName = subdir.Substring(GalvozaPath.PATH_CONFIGS.Length, subdir.Length - GalvozaPath.PATH_CONFIGS.Length);
                        oldNameList.Add(configName);
                    }

                    // The comparison trims the text and ignores case, so " kart " matches an
                    // existing "Kart". The pattern check below uses the untrimmed text, so a name
                    // with spaces is rejected there.
                    if (oldNameList.Contains(tbNewConfigText.Text.Trim(), StringComparer.OrdinalIgnoreCase))
                    {
                        this.lblNewConfigText.Content = Application.Current.Resources["AlreadyUsedNameText"].ToString();
                        this.lblNewConfigText.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        PBProgressgrow();

                        // OK
                        if (System.Text.RegularExpressions.Regex.IsMatch(tbNewConfigText.Text, "^[a-zA-Z0-9_]+$"))
                        {
                            // Only letters, digits and underscores are accepted; "Kart_2" passes
                            // and "Kart-2" does not.
                            this._doc.Situation.Name = tbNewConfigText.Text;
                        }
                        else
                        {
                            this.lblNewConfigText.Content = Application.Current.Resources["ConfigNameErrorText"].ToString();
                            this.lblNewConfigText.Visibility = System.Windows.Visibility.Visible;
                            return;
                        }

                        // check if USB device is always available
                        if (CheckUSBDeviceConnected())
                        {
                            // If the drive is gone, nothing is done and no message is shown.
                            Mouse.OverrideCursor = Cursors.Wait;

                            // sauvegarder l'ancien nom de config
                            string oldName = this._doc.Config._configName;
                            string newName = tbNewConfigText.Text;
                            PBProgressgrow();

                            // dire à doc c'est la nouvelle situation 
                            this._doc.Config.saveConfiguration(oldName, _doc.Situation.ecuType, this._doc);
                            // Situation.Name was changed to the new text above; it is put back
                            // before the situation is saved, so the open configuration is written
                            // under its own name before being replaced.
                            this._doc.Situation.Name = oldName;
                            this._doc.Situation.saveConfiguration();


                            PBProgressgrow();

                            // recuperer name d'origine

                            string dataPath = chemin + "\\Data";
                            // The loop keeps the last .xml file in the drive's Data folder. If
                            // there is none, this stays empty, LastIndexOf returns -1, the
                            // Substring length becomes -4, and the throw ends the import in the
                            // catch.
                            string dataOrigFile = "";

                            DirectoryInfo dataDir = new DirectoryInfo(dataPath);

                            foreach (var file in dataDir.GetFiles("*.xml"))
                                dataOrigFile = file.FullName;

                            // The length works out to the file name minus its four-character
                            // extension: for "E:\Data\Kart.xml" (length 16, last separator at 7)
                            // it starts at 8 and takes 16 - 7 + 1 - 6 = 4 characters, giving
                            // "Kart".
                            var origName = dataOrigFile.Substring(dataOrigFile.LastIndexOf('\\') + 1, dataOrigFile.Length - dataOrigFile.LastIndexOf('\\') + 1 - 6);

                            // parse the situation file of the drive
                            TextReader textReaderSit = new StreamReader(chemin + origName + "_Situation.xml", false);
                            // The file read is "<origName>_Situation.xml" at the drive root, which
                            // SendToDashOperation writes there; its Type decides whether the
                            // import is allowed.
                            XmlSerializer deserial = new XmlSerializer(typeof(Situation));
                            Situation sit = (Situation)deserial.Deserialize(textReaderSit);
                            textReaderSit.Close();

                            // A type listed in the document but marked unavailable stops the
                            // import. A type missing from the list passes.
                            if (_doc.ListConfigSettingsSourceItems.Any(item => item.Type.Equals(sit.Type)) &&
                                !_doc.ListConfigSettingsSourceItems.FirstOrDefault(item => item.Type.Equals(sit.Type)).IsAvailable)
                            {
                                MessageBox.Show(Application.Current.Resources["NotAvailableConfigurationForImport"].ToString());
                                Mouse.OverrideCursor = null;
                                return;
                            }

                            // copier toue le contenu de l'usb sur DashEditor en prenment en place le nom de config special

                            string newPath = GalvozaPath.PATH_CONFIGS + newName + "\\";

                            // Only folders whose path contains one of these names anywhere are
                            // recreated under newPath, with "E:\" replaced, so E:\Diags\AlertMsg
                            // becomes <configs>\<newName>\Diags\AlertMsg. CreateDirectory also
                            // creates newPath itself as a parent.
                            foreach (string dirPath in Directory.GetDirectories(chemin, "*",
                                SearchOption.AllDirectories))
                                if (dirPath.Contains("\\Data") || dirPath.Contains("\\Diags") || dirPath.Contains("\\Leds")
                                    || dirPath.Contains("\\Backgrounds") || dirPath.Contains("\\Configs") || dirPath.Contains("\\Fonts")
                                    || dirPath.Contains("\\Masks") || dirPath.Contains("\\Graphics") || dirPath.Contains("\\Logos"))
                                    Directory.CreateDirectory(dirPath.Replace(chemin, newPath));

                            PBProgressgrow();

                            //Copy all the files & Replaces any files with the same name
                            foreach (string filePath in Directory.GetFiles(chemin, "*.*",
                                SearchOption.AllDirectories))
                            {
                                // Each file has its own try, so a failed copy, for example into a
                                // folder the filter above left out, skips only that file.
                                try
                                {
                                    File.Copy(filePath, filePath.Replace(chemin, newPath), true);
                                }
                                catch (Exception)
                                {

                                }
                            }


                            PBProgressgrow();

                            // convertir les .dat en .bmp
                            DirectoryInfo backgroundsDir = new DirectoryInfo(GalvozaPath.PATH_CONFIGS + newName + "\\Backgrounds");

                            // Each .dat is decoded into a .bmp beside it and then deleted. If the
                            // Backgrounds or Logos folder is missing, GetFiles throws and the
                            // import stops here.
                            foreach (var file in backgroundsDir.GetFiles("*.dat", SearchOption.AllDirectories))
                            {
                                convert565ToBMP(file.FullName);
                                File.Delete(file.FullName);
                            }

                            PBProgressgrow();

                            DirectoryInfo logosDir = new DirectoryInfo(GalvozaPath.PATH_CONFIGS + newName + "\\Logos");

                            foreach (var file in logosDir.GetFiles("*.dat", SearchOption.AllDirectories))
                            {
                                convert565ToBMP(file.FullName);
                                File.Delete(file.FullName);
                            }

                            PBProgressgrow();

                            // renomer les fichier .xml
                            // A file the configuration lacks is left out, so the other renames
                            // still run.
                            void RenameIfThere(string fromParam, string toParam)
                            {
                                if (File.Exists(fromParam))
                                    File.Move(fromParam, toParam);
                            }
                            // File.Move throws when the target already exists, which skips the
                            // renames left in the same try. With origName "Kart" and newName
                            // "Kart2", Leds\Kart_b.xml becomes Leds\Kart2_b.xml.
                            try
                            {
                                RenameIfThere(newPath + "\\Diags\\" + origName + ".xml", newPath + "\\Diags\\" + newName + ".xml");
                                RenameIfThere(newPath + "\\Leds\\" + origName + ".xml", newPath + "\\Leds\\" + newName + ".xml");
                                RenameIfThere(newPath + "\\" + origName + "_Situation.xml", newPath + "\\" + newName + "_Situation.xml");
                                RenameIfThere(newPath + "\\Data\\" + origName + ".xml", newPath + "\\Data\\" + newName + ".xml");
                                RenameIfThere(newPath + "\\" + origName + ".xml", newPath + "\\" + newName + ".xml");
                                RenameIfThere(newPath + "\\Diags\\AlertMsg\\" + origName + ".xml", newPath + "\\Diags\\AlertMsg\\" + newName + ".xml");
                                RenameIfThere(newPath + "\\Diags\\Enumerations\\" + origName + ".xml", newPath + "\\Diags\\Enumerations\\" + newName + ".xml");
                                RenameIfThere(newPath + "\\Leds\\" + origName + "_b.xml", newPath + "\\Leds\\" + newName + "_b.xml");
                                RenameIfThere(newPath + "\\Leds\\" + origName + "_Led_Act.xml", newPath + "\\Leds\\" + newName + "_Led_Act.xml");
                            }
                            catch (Exception)
                            { }

                            // renommer les fichiers .galvoza
                            try
                            {
                                RenameIfThere(newPath + "\\Data\\" + origName + ".galvoza", newPath + "\\Data\\" + newName + ".galvoza");
                                RenameIfThere(newPath + "\\" + origName + ".galvoza", newPath + "\\" + newName + ".galvoza");
                            }
                            catch (Exception)
                            { }

                            // charger la nouvelle 
                            GalvozaPath.PATH_SITUATION = GalvozaPath.PATH_CONFIGS + newName + "\\" + newName + "_Situation.xml";

                            // The current screens are cleared before the new situation is loaded
                            // from the PATH_SITUATION just set, which points to the renamed
                            // situation file.
                            this._doc.ScreenView.RazScreenObjects();
                            this._doc.ScreenView.RemoveGraphicObjectsOfAllScreen();
                            this._doc.Situation.loadConfiguration();
                            _doc.Config.loadConfiguration(newName, this._doc.Situation.ecuType, _doc, false);

                            // update situation
                            foreach (GalvozaScreenThumbnail screenThumb in this._doc.Situation.ScreenList)
                            {
                                // Background paths under the original configuration are rebased:
                                // "Kart\bg.bmp" becomes "Kart2\bg.bmp", and others are left
                                // unchanged.
                                var bg = screenThumb.BackgroundImage;
                                if (bg.StartsWith(origName + "\\"))
                                    bg = newName + bg.Substring(origName.Length);
                                screenThumb.BackgroundImage = bg;
                            }
                            // The name is set before saving so the situation is written under the
                            // new configuration, then it is loaded again with its graphics and
                            // data sources.
                            this._doc.Situation.Name = newName;

                            // save situation
                            this._doc.Situation.saveConfiguration();

                            this._doc.Situation.loadConfiguration();
                            this._doc.Situation.loadGraphicComponents();
                            _doc.LoadDataSourceItems();

                            PBProgressgrow();

                            Mouse.OverrideCursor = null;

                            // The window closes only after a complete import; the progress bar has
                            // then had its tenth step.
                            Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The label keeps the import text set by the caller.
                GalvozaLogger.Log("[GalvozaUsbWindow].SendToDashOperation() - Masks " + ex.Message);
                GalvozaLogger.Flush();
                lblErrorUsbExport.Visibility = Visibility.Visible;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// GPS and LAP ignore the availability result and use chemin as it is, which is the last
        /// matched root or empty. SendGpsConfig and SendLapConfig return silently when it is empty.
        /// </summary>
        private void SendToUsbDevice()
        {
            bool available = CheckUSBDeviceConnected();

            if (_fromParam.Equals("GPS") || _fromParam.Equals("LAP"))
            {
                if (_fromParam.Equals("GPS")) 
                    SendGpsConfig();
                else
                    SendLapConfig();
            }
            else
            {
                // A full export needs both a selection and a drive that matches it now.
                if (this.comboBoxUsbDevices.SelectedItem != null && available)
                {
                    SendToDashOperation();
                }
                else
                {
                    if (!available)
                    {
                        MessageBox.Show("Can't find Usb Drive");
                    }
                }
            }
        }

        /// <summary>
        /// Sets chemin to the bare root, such as "E:\", unlike the Acquis path used by the CSV
        /// window. Every combo entry contains " mounted on ", so index 1 of the split exists.
        /// </summary>
        bool CheckUSBDeviceConnected()
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            bool available = false;

            foreach (DriveInfo d in allDrives)
            {
                if (this.comboBoxUsbDevices.SelectedItem != null)
                {
                    if (d.DriveType == DriveType.Removable && d.RootDirectory.Root.ToString() == this.comboBoxUsbDevices.SelectedItem.ToString().Split(new[] { " mounted on " }, StringSplitOptions.None)[1])
                    {
                        available = true;
                        this.chemin = d.RootDirectory.Root.ToString();
                        break;
                    }
                }
            }
            return available;
        }

        private void btnChooseFile_Click(object sender, RoutedEventArgs e)
        {
            GetSetFilenames();
        }

        private void GetSetFilenames()
        {
            // The destinations below are built from chemin, so a drive must be chosen first.
            if (!CheckUSBDeviceConnected())
            {
                lblErrorUsbExport.Content = Application.Current.Resources["NoUSBSelectedErrorText"].ToString();
                lblErrorUsbExport.Visibility = Visibility.Visible;
                return;
            }

            // XAPSEND takes a folder, and it is accepted only if it has all nine subfolders
            // listed; otherwise neither field changes. The destination is the drive root, so the
            // tree lands directly on it.
            if (_fromParam.Equals("XAPSEND"))
            {
                System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                System.Windows.Forms.DialogResult result = dlg.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK && Directory.Exists(dlg.SelectedPath + "\\Backgrounds")
                    && Directory.Exists(dlg.SelectedPath + "\\Configs") && Directory.Exists(dlg.SelectedPath + "\\Data") && Directory.Exists(dlg.SelectedPath + "\\Diags")
                    && Directory.Exists(dlg.SelectedPath + "\\Fonts") && Directory.Exists(dlg.SelectedPath + "\\Graphics") && Directory.Exists(dlg.SelectedPath + "\\Leds") 
                    && Directory.Exists(dlg.SelectedPath + "\\Logos") && Directory.Exists(dlg.SelectedPath + "\\Masks"))
                {
                    fileNameDest = chemin;       // Folder to copy
                    fileNameSource = dlg.SelectedPath;
                }
            }
            else
            { 
                // The same title is used in every file mode. Only LICENCE and FIRMWARE set a
                // filter and a destination; any other mode sets only the source, so the
                // destination keeps its earlier value.
                OpenFileDialog dialog = new OpenFileDialog();

                dialog.Multiselect = false;

                dialog.Title = Application.Current.Resources["ChooseBitmapText"].ToString();
                dialog.ValidateNames = true;
                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;

                if (_fromParam.Equals("LICENCE"))
                {
                    dialog.DefaultExt = "key";
                    dialog.Filter = "key files (*.key)|*.key";
                }

                if (_fromParam.Equals("FIRMWARE"))
                {
                    dialog.DefaultExt = "xfu";
                    dialog.Filter = "xfu files (*.xfu)|*.xfu";
                }

                bool? result = dialog.ShowDialog(this);
                if (result == true)
                {
                    if (_fromParam.Equals("LICENCE"))
                    {
                        // The drive folder is deleted and recreated as soon as a file is chosen,
                        // before the send button is pressed. The chosen file is always copied to
                        // licence.key, whatever its own name.
                        if (Directory.Exists(chemin + "\\Licence"))
                        {
                            Directory.Delete(chemin + "\\Licence", true);
                        }

                        Directory.CreateDirectory(chemin + "\\Licence");
                        fileNameDest = chemin + "\\Licence\\licence.key";
                    }

                    if (_fromParam.Equals("FIRMWARE"))
                    {
                        if (Directory.Exists(chemin + "\\Update"))
                        {
                            Directory.Delete(chemin + "\\Update", true);
                        }

                        Directory.CreateDirectory(chemin + "\\Update");
                        fileNameDest = chemin + "\\Update\\firmware.xfu";
                    }

                    fileNameSource = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Rewrites the configuration folders on the drive from the open document. Failed table
        /// exports do not stop the run: each one sets errorSending, and a later failure replaces an
        /// earlier message, so only the last is shown. An exception stops the run wherever it
        /// occurs, after the drive folders may already have been wiped.
        /// </summary>
        private void SendToDashOperation()
        {
            if (!_doc._ConfigSettings.IsAvailable)
            {
                MessageBox.Show(Application.Current.Resources["NotAvailableConfigurationForImport"].ToString());
                Mouse.OverrideCursor = null;
                return;
            }

            // The bar is shown before the chemin check, so an empty chemin leaves it visible and
            // returns without a message.
            PBProgress.Visibility = Visibility.Visible;

            if (chemin.Equals(""))
                return;

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                PBProgressgrow();

                // Parts are joined with no padding, so the value is not fixed in width. A
                // galvoza.txt file in Documents overrides it.
                GalvozaPath.GALVOZA_EXPORT = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString() +
                       DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString();

                var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                // The file's text is used as it stands, with "00" appended: a file holding "12345"
                // gives "1234500".
                if (File.Exists(path + "\\XAP DATA\\DashEditor2\\Configs\\galvoza.txt"))
                {
                    GalvozaPath.GALVOZA_EXPORT = File.ReadAllText(path + "\\XAP DATA\\DashEditor2\\Configs\\galvoza.txt");
                    GalvozaPath.GALVOZA_EXPORT += "00";
                }

                // deleting folders allow to erase obsolete file in HD
                if (Directory.Exists(chemin + "\\Data"))
                    Directory.Delete(chemin + "\\Data", true);

                if (Directory.Exists(chemin + "\\Diags"))
                    Directory.Delete(chemin + "\\Diags", true);

                if (Directory.Exists(chemin + "\\Leds"))
                    Directory.Delete(chemin + "\\Leds", true);

                if (Directory.Exists(chemin + "\\Backgrounds"))
                    Directory.Delete(chemin + "\\Backgrounds", true);

                if (Directory.Exists(chemin + "\\Configs"))
                    Directory.Delete(chemin + "\\Configs", true);

                if (Directory.Exists(chemin + "\\Fonts"))
                    Directory.Delete(chemin + "\\Fonts", true);

                if (Directory.Exists(chemin + "\\Masks"))
                    Directory.Delete(chemin + "\\Masks", true);

                if (Directory.Exists(chemin + "\\Graphics"))
                    Directory.Delete(chemin + "\\Graphics", true);

                if (Directory.Exists(chemin + "\\Logos"))
                    Directory.Delete(chemin + "\\Logos", true);

                string configName = _doc.Config._configName;

                // Recreated empty after the deletions above. CreateDirectory adds missing parents,
                // so the two Diags subfolders could also be created on their own.
                Directory.CreateDirectory(chemin + "\\Data");
                Directory.CreateDirectory(chemin + "\\Diags");
                Directory.CreateDirectory(chemin + "\\Leds");
                Directory.CreateDirectory(chemin + "\\Backgrounds");
                Directory.CreateDirectory(chemin + "\\Configs");
                Directory.CreateDirectory(chemin + "\\Fonts");
                Directory.CreateDirectory(chemin + "\\Masks");
                Directory.CreateDirectory(chemin + "\\Graphics");
                Directory.CreateDirectory(chemin + "\\Logos");

                Directory.CreateDirectory(chemin + "\\Diags\\AlertMsg");
                Directory.CreateDirectory(chemin + "\\Diags\\Enumerations");

                PBProgressgrow();

                // strings for error sending

                var errorSending = "";

                // The check applies only when the file has exactly one line. Its first '|' field
                // is parsed as an integer and compared with the editor's file version read as one
                // integer with its dots removed; a field that is not a number throws into the
                // catch. A newer firmware stops the export after the folders were already
                // recreated empty.
                if (File.Exists(chemin + "fw_version.txt"))
                {

                    var lines = File.ReadAllLines(chemin + "fw_version.txt");

                    if (lines.Count() == 1)
                    {
                        var parts = lines[0].Split('|');
                        int DashEditorVersion = int.Parse(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion.Replace(".", ""));
                        int FwVersion = int.Parse(parts[0]);

                        if (DashEditorVersion < FwVersion)
                        {
                            errorSending = "Dash Editor needs to be updated to " + parts[0] + " release";
                            lblErrorUsbExport.Visibility = Visibility.Visible;
                            lblSuccessUsbExport.Visibility = Visibility.Hidden;
                            lblErrorUsbExport.Content = errorSending;
                            Mouse.OverrideCursor = null;
                           return;
                        }
                    }
                }

                // This failure and those below only record a message; the export goes on to the
                // next table.
                if (!_doc.ExportDashEditorVersion(chemin + "Configs\\Version"))
                { errorSending = "Error in DashEditor release number export"; }

                if (!_doc.CopyCompatibilityHistoryFile(chemin + "Configs\\Versions.txt"))
                { errorSending = "Error during Versions.txt compatibility file copy"; }

                // An RTCM configuration sends its RTCM tables, whose names Situation.ExportBinary indexes.
                if (_doc.Situation.ecuType.Equals("RTCM"))
                {
                    _doc.Config.ListeRTCMDataTable.SerializeDataTable(chemin + "Data\\" + configName + ".xml");
                    _doc.Config.ListeRTCMDataTable.ExportBinary(chemin + "Data\\Data");
                }
                else
                {
                    // Outside RTCM, the data table's XML honours the situation's encryption flag,
                    // like the CAN configuration below.
                    _doc.Config.ListeDataTable.SerializeDataTable(chemin + "Data\\" + configName + ".xml", this._doc.Situation.iscrypted);
                    if (!_doc.Config.ListeDataTable.ExportBinary(chemin + "Data\\Data"))
                    { errorSending = "Error in datas export"; }
                }

                // Each table writes its XML as <configName>.xml in its folder, and its binary
                // through ExportBinary under the base path given.
                _doc.Config.ListeDiagTable.SerializeDiagTable(chemin + "Diags\\" + configName + ".xml");
                if (!_doc.Config.ListeDiagTable.ExportBinary(chemin + "Diags\\Diags"))
                { errorSending = "Error in diagnostics export"; }

                _doc.Config.ListeLedTable.SerializeLedTable(chemin + "Leds\\" + configName + ".xml");
                if (!_doc.Config.ListeLedTable.ExportBinary(chemin + "Leds\\Leds"))
                { errorSending = "Error in leds export"; }

                _doc.Config.ListeAlertMsgTable.SerializeAlertMsgTable(chemin + "Diags\\AlertMsg\\" + configName + ".xml");
                if (!_doc.Config.ListeAlertMsgTable.ExportBinary(chemin + "Diags\\AlertMsg\\AlertMsg"))
                { errorSending = "Error in Alert messages export"; }

                _doc.Config.ListeEnumerationTable.SerializeEnumerationTable(chemin + "Diags\\Enumerations\\" + configName + ".xml");
                if (!_doc.Config.ListeEnumerationTable.ExportBinary(chemin + "Diags\\Enumerations\\Enumerations"))
                { errorSending = "Error in Enumerations messages export"; }

                _doc.Config.CanConfiguration.SerializeCanConfiguration(chemin + "Configs\\" + configName + ".xml", this._doc.Situation.iscrypted);
                if (!_doc.Config.CanConfiguration.ExportBinary(chemin + "Configs\\"))
                { errorSending = "Error in can configuration export"; }

                // The graphics export gets a folder path ending in a separator, while the tables
                // above get a base file path.
                if (!_doc.Situation.ExportBinary(chemin + "Graphics\\"))
                { errorSending = "Error in graphics export"; }

                PBProgressgrow();

                // Export font
                _doc.ExportFontsToBinary(chemin + "Fonts\\");

                // The circuits and the hardware configuration go into Configs alongside the CAN
                // files; their results are not collected in errorSending.
                _doc.Config.ListeCircuits.ExportBinary(chemin + "Configs\\");
                _doc.Config.HardwareConfiguration.SerializeHardwareConfiguration(chemin + "Configs\\HardwareConfig.xml");
                _doc.Config.HardwareConfiguration.ExportBinary(chemin + "Configs\\");

                // An encrypted configuration keeps its CAN file only as .galvoza, the name the
                // import from the drive renames.
                string canFile = configName + (this._doc.Situation.iscrypted ? ".galvoza" : ".xml");
                // Both copies go to the drive root, for example E:\Kart.xml and
                // E:\Kart_Situation.xml. A missing source file throws and ends the export in the
                // catch.
                using (FileStream sourceStream = new FileStream(GalvozaPath.PATH_CONFIGS + configName + "\\" + canFile, FileMode.Open))
                {
                    using (FileStream destinationStream = new FileStream(chemin + canFile, FileMode.Create))
                    {
                        sourceStream.CopyTo(destinationStream);
                    }
                }
                using (FileStream sourceStream = new FileStream(GalvozaPath.PATH_CONFIGS + configName + "\\" + configName + "_Situation.xml", FileMode.Open))
                {
                    using (FileStream destinationStream = new FileStream(chemin + configName + "_Situation.xml", FileMode.Create))
                    {
                        sourceStream.CopyTo(destinationStream);
                    }
                }

                PBProgressgrow();

                DirectoryInfo backgroundsDir = new DirectoryInfo(GalvozaPath.PATH_CONFIGS + configName + "\\Backgrounds");

                // Each background is converted into bitmap_565 and written at once, before the
                // next conversion overwrites the shared buffer.
                foreach (var file in backgroundsDir.GetFiles("*.bmp", SearchOption.AllDirectories))
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(file.FullName);
                    bitmap.EndInit();

                    convertBMPTo565(new System.Drawing.Bitmap(GalvozaPath.PATH_CONFIGS + configName + "\\Backgrounds\\" + file.Name));

                    // Replace changes every ".bmp" in the name; the converted file takes the .dat
                    // name under the drive's Backgrounds folder.
                    string newFN = file.Name.Replace(".bmp", ".dat");
                    using (FileStream fs = File.Open(chemin + "Backgrounds\\" + newFN, FileMode.Create))
                    using (BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8))
                    {
                        // The layout is a UInt16 width, a UInt16 height, then width * height
                        // UInt16 pixels row by row, which is what convert565ToBMP reads back. A 2
                        // x 1 image takes 2 + 2 + 4 = 8 bytes.
                        bw.Write(bitmap_565.width);
                        bw.Write(bitmap_565.height);
                        for (int i = 0; i < bitmap_565.width * bitmap_565.height; i++)
                        {
                            bw.Write(bitmap_565.data[i]);
                        }

                        bw.Close();
                    }
                }

                PBProgressgrow();

                DirectoryInfo masksDir = new DirectoryInfo(GalvozaPath.PATH_CONFIGS + configName + "\\Masks");

                // The PNG masks are copied as they are and overwrite existing files; a failed copy
                // is ignored.
                foreach (var file in masksDir.GetFiles("*.png", SearchOption.AllDirectories))
                {
                    try
                    {
                        File.Copy(file.FullName, chemin + "Masks\\" + file.Name, true);

                    }
                    catch (Exception)
                    {
                    }
                }

                PBProgressgrow();

                // Masks to binary
                foreach (var mask in _doc.Situation.MaskLayer)
                {
                    try
                    {
                        var ImageFileName = mask.imageName.Replace(".png", "");

                        // The editor stores the bare file name and the V1 import a name starting
                        // with a backslash; the doubled separator of the latter is accepted. A
                        // failure affects that one mask, which is logged and skipped.
                        Bitmap srcImage = new Bitmap(GalvozaPath.PATH_CONFIGS + configName + "\\Masks\\" + ImageFileName + ".png");
                        // Bit masks for one byte with the leftmost pixel in the highest bit: pixel
                        // x goes into byte x / 8 with mask_value[x % 8], so x = 10 sets 32 in byte
                        // 1.
                        byte[] mask_value = { 128, 64, 32, 16, 8, 4, 2, 1 };

                        Bitmap nb = new Bitmap(srcImage.Width, srcImage.Height, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);

                        // Grey levels 0..1 become -32..32: white gives 64 * 0.5 = 32, black -32
                        // and mid grey 0, well inside the sbyte range so the error added later has
                        // headroom.
                        sbyte[,] imageLevel = new sbyte[srcImage.Width, srcImage.Height];

                        // Lock the bitmap's bits.  
                        BitmapData srcData = srcImage.LockBits(new System.Drawing.Rectangle(0, 0, srcImage.Width, srcImage.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        try
                        {
                            // Locked as 24 bpp, each pixel is three bytes in blue, green, red
                            // order, hence the +2, +1 and +0 offsets below. Rows are copied one
                            // stride at a time, because a stride can include padding past width *
                            // 3.
                            IntPtr ptr = srcData.Scan0;
                            byte[] pixelValues = new byte[srcData.Stride];
                            for (int y = 0; y < srcData.Height; y++)
                            {
                                Marshal.Copy(ptr, pixelValues, 0, pixelValues.Length);
                                for (int x = 0; x < srcImage.Width; x++)
                                {
                                    // Pure red (255, 0, 0) has grey 0.299 and gives (sbyte)(64 *
                                    // -0.201) = -12.
                                    imageLevel[x, y] = (sbyte)(64 * (GetGreyLevel(pixelValues[x * 3 + 2], pixelValues[x * 3 + 1], pixelValues[x * 3 + 0]) - 0.5));
                                }
                                ptr += srcData.Stride;
                            }
                        }
                        finally
                        {
                            srcImage.UnlockBits(srcData);
                        }

                        // Lock the bitmap's bits.  
                        BitmapData nbData = nb.LockBits(new System.Drawing.Rectangle(0, 0, nb.Width, nb.Height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
                        try
                        {
                            IntPtr ptr = nbData.Scan0;
                            for (int y = 0; y < nbData.Height; y++)
                            {
                                // A fresh zeroed row each time, so only the bits set below are on.
                                byte[] pixelValues = new byte[nbData.Stride];
                                for (int x = 0; x < srcImage.Width; x++)
                                {
                                    // Strictly above zero, so a mid grey of exactly 0 stays off.
                                    bool bit = (imageLevel[x, y] > 0);
                                    if (bit)
                                    {
                                        pixelValues[x / 8] |= mask_value[x % 8];
                                    }

                                    // The error is the level minus the output chosen (32 for on,
                                    // -32 for off), and it is spread to unvisited neighbours in 7,
                                    // 3, 5 and 1 sixteenths. A level of 10 gives error -22; the
                                    // right neighbour gets 7 * -22 / 16 = -9 and the one below
                                    // gets -6, since integer division truncates toward zero.
                                    sbyte error = (sbyte)(imageLevel[x, y] - ((bit) ? 32 : -32));

                                    if (x < srcImage.Width - 1) imageLevel[x + 1, y] += (sbyte)(7 * error / 16);

                                    // Edge tests keep the spread inside the array: the last column
                                    // and the last row pass nothing outward.
                                    if (y < srcImage.Height - 1)
                                    {
                                        if (x > 0) imageLevel[x - 1, y + 1] += (sbyte)(3 * error / 16);
                                        imageLevel[x, y + 1] += (sbyte)(5 * error / 16);
                                        if (x < srcImage.Width - 1) imageLevel[x + 1, y + 1] += (sbyte)(1 * error / 16);
                                    }
                                }
                                // The whole stride, padding included, is written to the locked
                                // row.
                                System.Runtime.InteropServices.Marshal.Copy(pixelValues, 0, ptr, nbData.Stride);
                                ptr += nbData.Stride;
                            }
                        }
                        finally
                        {
                            nb.UnlockBits(nbData);
                        }

                        // The one-bit image is saved under the mask's name with .bmp, so gear.png
                        // becomes Masks\gear.bmp.
                        nb.Save(chemin + "Masks\\" + ImageFileName + ".bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                    }
                    catch (Exception e) {
                        GalvozaLogger.Log("[GalvozaUsbWindow].SendToDashOperation() - Masks "+e.Message);
                    }
                }

                PBProgressgrow();

                DirectoryInfo logosDir = new DirectoryInfo(GalvozaPath.PATH_CONFIGS + configName + "\\Logos");

                // Every file in Logos is decoded as a bitmap; one that is not an image throws and
                // ends the export in the catch.
                foreach (var file in logosDir.GetFiles("*.*", SearchOption.AllDirectories))
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(file.FullName);
                    bitmap.EndInit();

                    convertBMPTo565(new System.Drawing.Bitmap(GalvozaPath.PATH_CONFIGS + configName + "\\Logos\\" + file.Name));

                    string newFN = file.Name.Replace(".bmp", ".dat");
                    using (FileStream fs = File.Open(chemin + "Logos\\" + newFN, FileMode.Create))
                    using (BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8))
                    {
                        bw.Write(bitmap_565.width);
                        bw.Write(bitmap_565.height);
                        for (int i = 0; i < bitmap_565.width * bitmap_565.height; i++)
                        {
                            bw.Write(bitmap_565.data[i]);
                        }

                        bw.Close();
                    }

                }

                PBProgressgrow();

                // SendGpsConfig shows the success label and resets the cursor itself; the lines
                // below then set the final state.
                SendGpsConfig();

                PBProgressgrow();

                lblErrorUsbExport.Visibility = Visibility.Hidden;
                lblSuccessUsbExport.Visibility = Visibility.Visible;
                Mouse.OverrideCursor = null;

                // Success is shown first and then replaced by the last recorded error, if there is
                // one.
                if (!errorSending.Equals(""))
                {
                    lblErrorUsbExport.Visibility = Visibility.Visible;
                    lblSuccessUsbExport.Visibility = Visibility.Hidden;
                    lblErrorUsbExport.Content = errorSending;
                    Mouse.OverrideCursor = null;

                }

                PBProgressgrow();
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[GalvozaUsbWindow].SendToDashOperation() : " + e.Message);
                lblErrorUsbExport.Visibility = Visibility.Visible;
                lblSuccessUsbExport.Visibility = Visibility.Hidden;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Writes Configs\GPSConfig.bin on the drive: a 32-bit integer constant, then the three
        /// ImuToAnt values and the three ImuToVrp values, each in the binary form of its property's
        /// type. Any failure is logged and shown on the error label.
        /// </summary>
        private void SendGpsConfig()
        {
            if (chemin.Equals(""))
                return;

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {

                // chemin + "\\Configs" gives a doubled separator, as in "E:\\Configs", which
                // resolves to the same folder that the file path below uses.
                Directory.CreateDirectory(chemin + "\\Configs");

                using (FileStream fs = File.Open(chemin + "Configs\\GPSConfig.bin", FileMode.Create))
                using (BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8))
                {
                    bw.Write(5259608);
                    bw.Write(_doc.Config.HardwareConfiguration.HardConfig.XImuToAnt);
                    bw.Write(_doc.Config.HardwareConfiguration.HardConfig.YImuToAnt);
                    bw.Write(_doc.Config.HardwareConfiguration.HardConfig.ZImuToAnt);

                    bw.Write(_doc.Config.HardwareConfiguration.HardConfig.XImuToVrp);
                    bw.Write(_doc.Config.HardwareConfiguration.HardConfig.YImuToVrp);
                    bw.Write(_doc.Config.HardwareConfiguration.HardConfig.ZImuToVrp);

                    bw.Close();
                }

                lblErrorUsbExport.Visibility = Visibility.Hidden;
                lblSuccessUsbExport.Visibility = Visibility.Visible;

                Mouse.OverrideCursor = null;
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[GalvozaUsbWindow].SendGpsConfig() : " + e.Message);

                lblErrorUsbExport.Visibility = Visibility.Visible;
                lblSuccessUsbExport.Visibility = Visibility.Hidden;

                Mouse.OverrideCursor = null;
            }
        }

        private void SendLapConfig()
        {
            if (chemin.Equals(""))
                return;

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {

                Directory.CreateDirectory(chemin + "\\Configs");
                // Only the circuit list is exported; the rest of the drive is left untouched.
                _doc.Config.ListeCircuits.ExportBinary(chemin + "Configs\\");

                lblErrorUsbExport.Visibility = Visibility.Hidden;
                lblSuccessUsbExport.Visibility = Visibility.Visible;

                Mouse.OverrideCursor = null;
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[GalvozaUsbWindow].SendLapConfig() : " + e.Message);

                lblErrorUsbExport.Visibility = Visibility.Visible;
                lblSuccessUsbExport.Visibility = Visibility.Hidden;

                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// The weighted sum divided by 255 gives 0..1: white is 1, and (0, 255, 0) gives 0.587.
        /// </summary>
        public static double GetGreyLevel(byte r, byte g, byte b)
        {
            return ((r * 0.299 + g * 0.587 + b * 0.114) / 255);
        }

        private void btnCloseScreen_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
  
        /// <summary>
        /// UInt16 sizes limit images to 65535 pixels per side. The data is row-major, one pixel per
        /// element.
        /// </summary>
        struct bmp_565
        {
            public UInt16 width;
            public UInt16 height;
            public UInt16[] data;
        }

        /// <summary>
        /// Shared between the conversion routines and the .dat writers: each conversion overwrites
        /// it, so it is read before the next call.
        /// </summary>
        bmp_565 bitmap_565;

        /// <summary>
        /// Each field is shifted back to 8 bits with zero low bits, so 0xFFFF gives (248, 252, 248)
        /// and not pure white.
        /// </summary>
        private System.Drawing.Color to_color(UInt16 in_565_color)
        {
            int R = ((in_565_color >> 11) & 0x1F) << 3;
            int G = ((in_565_color >> 5) & 0x3F) << 2;
            int B = ((in_565_color) & 0x1F) << 3;

            return System.Drawing.Color.FromArgb(R, G, B);
        }

        /// <summary>
        /// The low bits are dropped and alpha is ignored: (255, 128, 7) gives R 31, G 32, B 0, so
        /// (31 &lt;&lt; 11) | (32 &lt;&lt; 5) = 0xFC00.
        /// </summary>
        private UInt16 to_565_color(System.Drawing.Color in_color)
        {
            int R = (in_color.R >> 3) & 0x1F;
            int G = (in_color.G >> 2) & 0x3F;
            int B = (in_color.B >> 3) & 0x1F;

            return (UInt16)((R << 11) | (G << 5) | (B));
        }

        /// <summary>
        /// Reads the .dat layout written by the export and saves the picture beside it with .dat
        /// replaced by .bmp. A file shorter than width * height pixels makes ReadUInt16 throw.
        /// </summary>
        private void convert565ToBMP(string fileParam)
        {

            BinaryReader rd = new BinaryReader(new FileStream(fileParam, FileMode.Open, FileAccess.Read));

            bitmap_565.width = rd.ReadUInt16();
            bitmap_565.height = rd.ReadUInt16();

            int TAILLE_BMP = bitmap_565.width * bitmap_565.height;

            bitmap_565.data = new UInt16[TAILLE_BMP];

            for (int i = 0; i < TAILLE_BMP; i++)
                bitmap_565.data[i] = rd.ReadUInt16();

            rd.Close();

            int curX;
            int curY;

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(bitmap_565.width, bitmap_565.height);

            curX = 0;
            curY = 0;

            // i runs row-major: with width 3, i = 4 lands on (1, 1).
            for (int i = 0; i < bitmap_565.width * bitmap_565.height; i++)
            {
                bitmap.SetPixel(curX, curY, to_color(bitmap_565.data[i]));

                curX++;
                if (curX >= bitmap_565.width)
                {
                    curX = 0;
                    curY++;
                }
            }

            string bmpPath = fileParam.Replace(".dat", ".bmp");

            bitmap.Save(bmpPath);
        }

        /// <summary>
        /// Only fills bitmap_565; the caller writes it out. Sizes are cast to UInt16, and the loop
        /// stops when curY reaches the height, so a zero width or height leaves the data empty.
        /// </summary>
        private void convertBMPTo565(System.Drawing.Bitmap srcBmpParam)
        {
            bitmap_565.width = (UInt16)srcBmpParam.Size.Width;
            bitmap_565.height = (UInt16)srcBmpParam.Size.Height;

            int TAILLE_BMP = bitmap_565.width * bitmap_565.height;

            bitmap_565.data = new UInt16[TAILLE_BMP];

            int curX;
            int curY;

            curX = 0;
            curY = 0;

            // Each GetPixel result is packed with to_565_color at index y * width + x.
            for (int i = 0; (curX < bitmap_565.width) && (curY < bitmap_565.height); i++)
            {
                bitmap_565.data[i] = to_565_color(srcBmpParam.GetPixel(curX, curY));

                curX++;
                if (curX >= bitmap_565.width)
                {
                    curX = 0;
                    curY++;
                }
            }
        }

        /// <summary>
        /// Both the export and the import call this ten times, so a first run reaches 100. Further
        /// calls go above the bar's range.
        /// </summary>
        private void PBProgressgrow()
        {
            PBgrowVal = PBgrowVal + 10;
            PBProgress.Dispatcher.Invoke(() => PBProgress.Value = PBgrowVal, System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
