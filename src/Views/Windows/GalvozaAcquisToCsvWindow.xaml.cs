/*
 * Lists the removable drives that are ready and, when one is picked, scans its Acquis folder for
 * .acq files and groups them by the name part before the first underscore. The save dialog only
 * supplies an output folder. On send, every prefix's acquisition files are opened with a sampling
 * rate read from their path, its lap time file is opened too, and all of them are collected in a
 * new XapAcquisition whose QuickExport writes into that folder. The selection handler must run
 * before a send, since it fills the file lists through CheckUSBDeviceConnected, which also sets
 * chemin.
 */
namespace DashEditor.Views.Windows
{
    using DashEditor.BL;
  
    using DashEditor.Model;
    using DashEditor.Utils;
    
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using MahApps.Metro.Controls;
    using System.IO;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Logique d'interaction pour GalvozaAcquisToCsvWindow.xaml
    /// </summary>
    public partial class GalvozaAcquisToCsvWindow : Window
    {
        private Document _doc;

        /// <summary>
        /// Root of the selected drive followed by "Acquis", for example "E:\Acquis"; set by
        /// CheckUSBDeviceConnected and scanned by the selection handler.
        /// </summary>
        private string chemin = "";
        private string _fromParam = "";
        public DeviceInfo GalvozaDriveInfo;

        /// <summary>
        /// Output folder with its trailing separator; it stays empty until the save dialog is
        /// accepted, and SendCsvFile passes it to QuickExport as it is.
        /// </summary>
        private string fileNameSource = "";
        private string fileNameDest = "";

        /// <summary>
        /// Distinct prefixes in the order the scan found them; SendCsvFile runs one pass per entry.
        /// </summary>
        private List<string> filenames = new List<string>();
        /// <summary>
        /// Full path of every .acq file under chemin, duplicates of a prefix included; it is
        /// matched against each prefix in SendCsvFile.
        /// </summary>
        private List<string> fullfilenames = new List<string>();
        /// <summary>
        /// Replaced by a new instance on each send, so sources from an earlier send are not carried
        /// over.
        /// </summary>
        XapAcquisition Acquis;

        /// <summary>
        /// Running total fed by PBProgressgrow; nothing in this window resets it.
        /// </summary>
        int PBgrowVal = 0;
 
        /// <summary>
        /// Each combo entry reads "label mounted on root", and CheckUSBDeviceConnected recovers the
        /// root by splitting on " mounted on ", so "KEY mounted on E:\" gives "E:\".
        /// </summary>
        public GalvozaAcquisToCsvWindow(Document docParam, string fromParam)
        {

            this.InitializeComponent();

            _doc = docParam;
            _fromParam = fromParam;

            DriveInfo[] listDrives = DriveInfo.GetDrives();
            comboBoxUsbDevices.Items.Clear();
    
            foreach (DriveInfo drive in listDrives) //Getting all available usb drive.
            {
                // IsReady is tested before VolumeLabel is read, because a drive with no medium
                // cannot report its label.
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                {
                    comboBoxUsbDevices.Items.Add(drive.VolumeLabel + " mounted on " + drive.RootDirectory.Root.ToString());
                }

            }

        }

        private void btnSendToUsbDevice_Click(object sender, RoutedEventArgs e)
        {
            SendCsvFile();
        }

        private void btnChooseFile_Click(object sender, RoutedEventArgs e)
        {
            GetSetFilenames();
        }

        private void GetSetFilenames() //get the name of the output and destination file.
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dlgSource = new Microsoft.Win32.SaveFileDialog();

                dlgSource.DefaultExt = ".csv";
                dlgSource.ValidateNames = true;
                dlgSource.CheckPathExists = true;
                dlgSource.Filter = "CSV documents (.csv)|*.csv";
                dlgSource.FileName = "Acquisitions";

                // On cancel the result is false and fileNameSource keeps its earlier value. Any
                // exception in the dialog is swallowed by the empty catch.
                bool? result = dlgSource.ShowDialog(this);

                if (result == true)
                {
                    // Keeps only the folder part, with trailing separator, whatever file name
                    // was typed.
                    fileNameSource = dlgSource.FileName.Substring(0, dlgSource.FileName.LastIndexOf('\\') + 1);
                }
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Builds the export from the lists filled by the selection handler. Opening a file,
        /// finding a lap time file or exporting can throw, and every such failure ends in the
        /// catch, which logs it and shows the error label.
        /// </summary>
        private void SendCsvFile()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            
            try
            {
              

                this.Acquis = new XapAcquisition();
                // Every acquisition file whose name starts with "prefix_" is added, so one session
                // may supply several files at different rates.
                foreach (var fname in this.filenames)
                {
                  
                    // The bar grows by one per prefix, per file examined and per match. With 2
                    // prefixes and 30 files that is 2 + 60 + 30 = 92 steps, so it stops moving at
                    // 90 until the final step of 10.
                    PBProgressgrow(1);
                    foreach (string fullname in this.fullfilenames)
                    {
                        PBProgressgrow(1);
                        if (Path.GetFileName(fullname).StartsWith(fname + "_"))
                        {
                            PBProgressgrow(1);
                            // The rate starts at 0 and each test runs in turn, so a later match
                            // overwrites an earlier one. Contains is case-sensitive and looks at
                            // the whole path, folder names included; a path with none of these
                            // texts keeps rate 0.
                            int samplingrate = 0;
                            if (fullname.Contains("1hz"))
                            {
                                samplingrate = 1;
                            }
                            if (fullname.Contains("2hz"))
                            {
                                samplingrate = 2;
                            }
                            if (fullname.Contains("5hz"))
                            {
                                samplingrate = 5;
                            }
                            if (fullname.Contains("10hz"))
                            {
                                samplingrate = 10;
                            }
                            if (fullname.Contains("20hz"))
                            {
                                samplingrate = 20;
                            }
                            if (fullname.Contains("50hz"))
                            {
                                samplingrate = 50;
                            }
                            if (fullname.Contains("100hz"))
                            {
                                samplingrate = 100;
                            }
                            if (fullname.Contains("200hz"))
                            {
                                samplingrate = 200;
                            }
                            // A missing or locked file throws here and fails the whole export, not
                            // just this source.
                            Acquis.AcquiFileList.Add(new XapAcquiSrc(new FileStream(fullname, FileMode.Open, FileAccess.Read), false, samplingrate, fname));
                        }
                    }
                    // Takes the first file whose name starts with "prefix_", and cuts it at "acqui",
                    // which keeps "prefix_", to build the lap time path: .../S1_acqui_10hz.acq
                    // gives .../S1_laptimes.lap. No match or no "acqui" throws, and the export fails.
                    string fullnamelaptime = this.fullfilenames.Find(x => Path.GetFileName(x).StartsWith(fname + "_")); //find the full name of the lap time file to name the new one

                    string lapfilepath = fullnamelaptime.Substring(0, fullnamelaptime.IndexOf("acqui")) + "laptimes.lap";

                    // LaptimeFile is overwritten on each pass, so after the loop it holds the last
                    // prefix's stream, while LapTimeFileList keeps one entry per prefix.
                    Acquis.LaptimeFile = new FileStream(lapfilepath, FileMode.Open, FileAccess.Read);
                    Acquis.LapTimeFileList.Add(new LapTimeSrc(Acquis.LaptimeFile, fname));
                }
                // A step of 10 sets the bar to 100 before QuickExport runs.
                PBProgressgrow(10);

                Acquis.QuickExport(this.fileNameSource);
                lblErrorUsbExport.Visibility = Visibility.Hidden;
                lblSuccessUsbExport.Visibility = Visibility.Visible;
                Mouse.OverrideCursor = null;

            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[GalvozaUsbWindow].SendToDashOperation() : " + e.Message);
                lblErrorUsbExport.Visibility = Visibility.Visible;
                lblSuccessUsbExport.Visibility = Visibility.Hidden;
                Mouse.OverrideCursor = null;
            }
        }


        private void btnCloseScreen_Click(object sender, RoutedEventArgs e) //simple closing of the window
        {
            Close();
        }

        /// <summary>
        /// CheckUSBDeviceConnected sets chemin as a side effect, so it is called before chemin is
        /// read below.
        /// </summary>
        private void comboBoxUsbDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var available = CheckUSBDeviceConnected();

            if (comboBoxUsbDevices.SelectedItem != null & available)
            {
                DirectoryInfo dir = new DirectoryInfo(chemin);


                string prefix = "";

                // Both lists are emptied so that a new pick replaces the previous drive's files
                // instead of adding to them.
                filenames.Clear();
                fullfilenames.Clear();
                try
                {
                    // The prefix is the name up to the first underscore, so "S1_acqui_10hz.acq"
                    // gives "S1". A name with no underscore makes IndexOf return -1 and Substring
                    // throw, and so does a missing Acquis folder; both go to the catch, which
                    // closes the window.
                    foreach (var f in dir.GetFiles("*.acq", SearchOption.AllDirectories))
                    {

                        prefix = f.Name.Substring(0, f.Name.IndexOf('_'));

                        if (!filenames.Contains(prefix))
                        {
                            filenames.Add(f.Name.Substring(0, f.Name.IndexOf('_')));
                        }
                        fullfilenames.Add(f.FullName);

                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Can't find acquisition files");
                    e.Handled = true;
                    Close();
                }
            }
            else if (!available)
            {
                // CheckUSBDeviceConnected also returns false when nothing is selected, so this
                // message appears then too.
                MessageBox.Show("Can't find Usb Drive");
            }
        }

        /// <summary>
        /// Returns true for the first removable drive whose root matches the text after " mounted
        /// on " in the selected entry, and sets chemin to that root plus "Acquis". Unlike the
        /// constructor, it does not test IsReady.
        /// </summary>
        private bool CheckUSBDeviceConnected() //boolean that indicates if defined usb key at given position is inserted
        {
            DriveInfo[] listDrives = DriveInfo.GetDrives();

            bool available = false;
            foreach (DriveInfo drive in listDrives)
            {
                
                if (this.comboBoxUsbDevices.SelectedItem != null && drive.DriveType == DriveType.Removable && drive.RootDirectory.Root.ToString() == this.comboBoxUsbDevices.SelectedItem.ToString().Split(new string[] { " mounted on " }, StringSplitOptions.None)[1])
                {
                    available = true;
                    chemin = drive.RootDirectory.Root.ToString() + "Acquis";
                    break;
                }

            }
            return available;
        }

        /// <summary>
        /// Small steps update the bar only while the total stays below 90. A step of 10 sets it to
        /// 100: from 70 it shows 80 and then 100, and from 80 it goes straight to 100, since 90 is
        /// not below 90.
        /// </summary>
        private void PBProgressgrow(int growFactor)
        {
            PBgrowVal += growFactor;

            if ((PBgrowVal >= 90) && (growFactor != 10))
            {
                return;
            }
            if (PBgrowVal < 90)
            {
                // Invoking at Background priority from the UI thread lets the dispatcher process
                // pending higher-priority work such as rendering first, so the bar can redraw
                // while the export keeps the thread busy.
                PBProgress.Dispatcher.Invoke(() => PBProgress.Value = PBgrowVal, DispatcherPriority.Background);
            }
            if (growFactor == 10)
            {
                PBProgress.Dispatcher.Invoke(() => PBProgress.Value = 100, DispatcherPriority.Background);
            }
        }
    }
}
