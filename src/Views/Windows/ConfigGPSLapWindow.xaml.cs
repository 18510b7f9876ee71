/*
 * Lets the user view, add and delete the GPS lap circuits held in the shared document's
 * configuration, and saves that list to disk when the window closes. Picking a name in the combo
 * box binds the form to that circuit and records its index as the current circuit. "New track"
 * unbinds the form and unlocks the entry fields. "Save" checks every text box, builds one
 * start-line point and four intermediate points, appends the new circuit and resets the form.
 * "Delete" asks for confirmation before removing the selected circuit, and closing the window
 * writes the whole list to LapConfig.xml.
 */
using DashEditor.Model;
using DashEditor.Utils;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DashEditor.Views.Windows
{
    public partial class ConfigGPSLapWindow : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// The shared document whose circuit list is read and changed in place, so data-binding
        /// edits, Add and RemoveAt all act directly on the list that is serialized at closing.
        /// </summary>
        private Document _doc;

        public ConfigGPSLapWindow(Document _docParam)
        {
            InitializeComponent();
            this._doc = _docParam;

            // With an empty list the DataContext is left unset, so the bound fields show nothing
            // until a track is created.
            if (_doc.Config.ListeCircuits.CircuitConfig.Count > 0)
            {
                this.DataContext = _doc.Config.ListeCircuits.CircuitConfig[0];
            }

            // The combo box items are built in the same order as CircuitConfig, so a combo index
            // can be used directly as a list index. The projection does not report changes, so
            // added or removed circuits only appear after refreshComboTracks assigns it again.
            cbListTracks.ItemsSource = _doc.Config.ListeCircuits.CircuitConfig.Select(x => x.Name);
            // Changing the index from -1 raises SelectionChanged, which rebinds DataContext to
            // that circuit and enables its fields. For example, with CurrentCircuit = 2 the form
            // ends bound to CircuitConfig[2] instead of the circuit set above.
            cbListTracks.SelectedIndex = _doc.Config.ListeCircuits.CurrentCircuit;

        }

        /// <summary>
        /// The form is unbound first so that typing a new track cannot overwrite the circuit
        /// currently shown.
        /// </summary>
        private void btnNewTrack_Click(object sender, RoutedEventArgs e)
        {
            DataContext = null;
            EnableAddingTrack();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            InsertNewTrack();
        }

        /// <summary>
        /// Each checkbox pair unlocks or locks the four coordinate boxes of one intermediate point
        /// and turns its labels black or light grey. InsertNewTrack stores the checkbox state as
        /// that point's flag.
        /// </summary>
        private void cbxInter1_Checked(object sender, RoutedEventArgs e)
        {
            tbInter1Lat.IsEnabled = true;
            tbInter1Long.IsEnabled = true;
            tbInter1HeadPointLat.IsEnabled = true;
            tbInter1HeadPointLong.IsEnabled = true;
            lblInter1HeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
            lblInter1Point.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
        }

        /// <summary>
        /// Unchecking only disables the boxes and keeps their text, and InsertNewTrack still parses
        /// that text for the point.
        /// </summary>
        private void cbxInter1_Unchecked(object sender, RoutedEventArgs e)
        {
            tbInter1Lat.IsEnabled = false;
            tbInter1Long.IsEnabled = false;
            tbInter1HeadPointLat.IsEnabled = false;
            tbInter1HeadPointLong.IsEnabled = false;
            lblInter1HeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
            lblInter1Point.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }

        private void cbxInter2_Unchecked(object sender, RoutedEventArgs e)
        {
            tbInter2Lat.IsEnabled = false;
            tbInter2Long.IsEnabled = false;
            tbInter2HeadPointLat.IsEnabled = false;
            tbInter2HeadPointLong.IsEnabled = false;
            lblInter2HeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
            lblInter2Point.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }

        private void cbxInter2_Checked(object sender, RoutedEventArgs e)
        {
            tbInter2Lat.IsEnabled = true;
            tbInter2Long.IsEnabled = true;
            tbInter2HeadPointLat.IsEnabled = true;
            tbInter2HeadPointLong.IsEnabled = true;
            lblInter2HeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
            lblInter2Point.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
        }

        private void cbxInter3_Checked(object sender, RoutedEventArgs e)
        {
            tbInter3Lat.IsEnabled = true;
            tbInter3Long.IsEnabled = true;
            tbInter3HeadPointLat.IsEnabled = true;
            tbInter3HeadPointLong.IsEnabled = true;
            lblInter3HeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
            lblInter3Point.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
        }

        private void cbxInter3_Unchecked(object sender, RoutedEventArgs e)
        {
            tbInter3Lat.IsEnabled = false;
            tbInter3Long.IsEnabled = false;
            tbInter3HeadPointLat.IsEnabled = false;
            tbInter3HeadPointLong.IsEnabled = false;
            lblInter3HeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
            lblInter3Point.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }

        private void cbxInter4_Checked(object sender, RoutedEventArgs e)
        {
            tbInter4Lat.IsEnabled = true;
            tbInter4Long.IsEnabled = true;
            tbInter4HeadPointLat.IsEnabled = true;
            tbInter4HeadPointLong.IsEnabled = true;
            lblInter4HeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
            lblInter4Point.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
        }

        private void cbxInter4_Unchecked(object sender, RoutedEventArgs e)
        {
            tbInter4Lat.IsEnabled = false;
            tbInter4Long.IsEnabled = false;
            tbInter4HeadPointLat.IsEnabled = false;
            tbInter4HeadPointLong.IsEnabled = false;
            lblInter4HeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
            lblInter4Point.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);

        }

        /// <summary>
        /// SelectedIndex is -1 while refreshComboTracks resets the items, and the guard keeps that
        /// value from being used as a list index. A valid pick is written to CurrentCircuit, which
        /// is saved when the window closes.
        /// </summary>
        private void cbListTracks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbListTracks.SelectedIndex >= 0)
            {
                this.DataContext = _doc.Config.ListeCircuits.CircuitConfig[cbListTracks.SelectedIndex];
                EnableTrackFields();
                _doc.Config.ListeCircuits.CurrentCircuit = cbListTracks.SelectedIndex;
            }

        }

        /// <summary>
        /// Unlocks only the name and start-line fields for the selected circuit, while the
        /// intermediate fields follow their checkboxes. The catch absorbs any exception: after the
        /// last circuit is deleted, SelectedIndex can equal the new list count, the indexer throws,
        /// and no field is enabled.
        /// </summary>
        private void EnableTrackFields()
        {
            try
            {
                GalvozaCircuit _track;
                if (cbListTracks.SelectedIndex >= 0)
                {
                    _track = _doc.Config.ListeCircuits.CircuitConfig[cbListTracks.SelectedIndex];

                    tbStartLineLat.IsEnabled = true;
                    tbStartLineLong.IsEnabled = true;
                    tbStartLineHeadPointLat.IsEnabled = true;
                    tbStartLineHeadPointLong.IsEnabled = true;
                    lblStartLineHeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    lblStartLinePoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    lblTrackName.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    tbTrackName.IsEnabled = true;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Validates all entry fields and then builds and appends a circuit. The name must be one
        /// or more letters, digits, underscores or hyphens. Start-line coordinates are required and
        /// may contain only digits, '.' and '-'. Text such as "4-5" matches the pattern but fails
        /// TryParse later and is stored as 0.
        /// </summary>
        private void InsertNewTrack()
        {
            // All checks run even after one fails, and each failure clears the flag.
            bool check = true;

            if (!System.Text.RegularExpressions.Regex.IsMatch(tbTrackName.Text, "^[a-zA-Z0-9_-]+$"))
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbStartLineHeadPointLat.Text, "^[0-9.-]+$"))
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbStartLineHeadPointLong.Text, "^[0-9.-]+$"))
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbStartLineLat.Text, "^[0-9.-]+$"))
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbStartLineLong.Text, "^[0-9.-]+$"))
                check = false;
            // For intermediate points, an empty box passes because of the Length condition, so an
            // unused point may be left blank. A non-empty box must still match the digit pattern.
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter1HeadPointLat.Text, "^[0-9.-]+$") && tbInter1HeadPointLat.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter1HeadPointLong.Text, "^[0-9.-]+$") && tbInter1HeadPointLong.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter1Lat.Text, "^[0-9.-]+$") && tbInter1Lat.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter1Long.Text, "^[0-9.-]+$") && tbInter1Long.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter2HeadPointLat.Text, "^[0-9.-]+$") && tbInter2HeadPointLat.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter2HeadPointLong.Text, "^[0-9.-]+$") && tbInter2HeadPointLong.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter2Lat.Text, "^[0-9.-]+$") && tbInter2Lat.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter2Long.Text, "^[0-9.-]+$") && tbInter2Long.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter3HeadPointLat.Text, "^[0-9.-]+$") && tbInter3HeadPointLat.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter3HeadPointLong.Text, "^[0-9.-]+$") && tbInter3HeadPointLong.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter3Lat.Text, "^[0-9.-]+$") && tbInter3Lat.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter3Long.Text, "^[0-9.-]+$") && tbInter3Long.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter4HeadPointLat.Text, "^[0-9.-]+$") && tbInter4HeadPointLat.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter4HeadPointLong.Text, "^[0-9.-]+$") && tbInter4HeadPointLong.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter4Lat.Text, "^[0-9.-]+$") && tbInter4Lat.Text.Length > 0)
                check = false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbInter4Long.Text, "^[0-9.-]+$") && tbInter4Long.Text.Length > 0)
                check = false;

            // On failure only the error label is shown. Nothing is added, and the typed values
            // stay in place for correction.
            if (!check)
            {
                lblErrorGPS.Visibility = Visibility.Visible;
            }
            else
            {
                // The four variables are reused for each of the five points. Every point's four
                // TryParse calls overwrite all of them, so no value carries over from the point
                // before.
                double Lat;
                double Long;
                double HeadLat = 0;
                double HeadLong = 0;

                // InvariantCulture makes '.' the decimal separator on any system locale, so "-0.5"
                // gives -0.5 even where ',' is normal. Empty or unparsable text becomes 0.
                if (!(double.TryParse(tbStartLineLat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Lat)))
                    Lat = 0;
                if (!(double.TryParse(tbStartLineLong.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Long)))
                    Long = 0;
                if (!(double.TryParse(tbStartLineHeadPointLat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLat)))
                    HeadLat = 0;
                if (!(double.TryParse(tbStartLineHeadPointLong.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLong)))
                    HeadLong = 0;

                // The start-line point is always created with its flag set to true, whatever the
                // checkboxes say.
                GalvozaChronoPoint newChrono0 = new Model.GalvozaChronoPoint(Lat, Long, HeadLat, HeadLong, true);

                if (!(double.TryParse(tbInter1Lat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Lat)))
                    Lat = 0;
                if (!(double.TryParse(tbInter1Long.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Long)))
                    Long = 0;
                if (!(double.TryParse(tbInter1HeadPointLat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLat)))
                    HeadLat = 0;
                if (!(double.TryParse(tbInter1HeadPointLong.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLong)))
                    HeadLong = 0;

                // Value requires IsChecked to be true or false, since a null state would throw. An
                // unchecked point is still stored with its parsed or zero coordinates and a false
                // flag.
                GalvozaChronoPoint newChrono1 = new Model.GalvozaChronoPoint(Lat, Long, HeadLat, HeadLong, cbxInter1.IsChecked.Value);

                if (!(double.TryParse(tbInter2Lat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Lat)))
                    Lat = 0;
                if (!(double.TryParse(tbInter2Long.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Long)))
                    Long = 0;
                if (!(double.TryParse(tbInter2HeadPointLat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLat)))
                    HeadLat = 0;
                if (!(double.TryParse(tbInter2HeadPointLong.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLong)))
                    HeadLong = 0;

                GalvozaChronoPoint newChrono2 = new Model.GalvozaChronoPoint(Lat, Long, HeadLat, HeadLong, cbxInter2.IsChecked.Value);

                if (!(double.TryParse(tbInter3Lat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Lat)))
                    Lat = 0;
                if (!(double.TryParse(tbInter3Long.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Long)))
                    Long = 0;
                if (!(double.TryParse(tbInter3HeadPointLat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLat)))
                    HeadLat = 0;
                if (!(double.TryParse(tbInter3HeadPointLong.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLong)))
                    HeadLong = 0;

                GalvozaChronoPoint newChrono3 = new Model.GalvozaChronoPoint(Lat, Long, HeadLat, HeadLong, cbxInter3.IsChecked.Value);

                if (!(double.TryParse(tbInter4Lat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Lat)))
                    Lat = 0;
                if (!(double.TryParse(tbInter4Long.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Long)))
                    Long = 0;
                if (!(double.TryParse(tbInter4HeadPointLat.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLat)))
                    HeadLat = 0;
                if (!(double.TryParse(tbInter4HeadPointLong.Text, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out HeadLong)))
                    HeadLong = 0;

                GalvozaChronoPoint newChrono4 = new Model.GalvozaChronoPoint(Lat, Long, HeadLat, HeadLong, cbxInter4.IsChecked.Value);

                // The points are passed in fixed order: start line first, then intermediates 1 to
                // 4.
                Model.GalvozaCircuit newGalvozaTrack = new Model.GalvozaCircuit(tbTrackName.Text, newChrono0, newChrono1, newChrono2, newChrono3, newChrono4);
                // An empty up/down box counts as 0.
                newGalvozaTrack.LapTimeMinMn = (ushort)tbMinMinutes.Value.GetValueOrDefault();
                // The cast to ushort drops any fractional part, so 1.7 becomes 1.
                newGalvozaTrack.LapTimeMinSec = (ushort)tbMinSeconds.Value.GetValueOrDefault();
                newGalvozaTrack.LapTimeMaxMn = (ushort)tbMaxMinutes.Value.GetValueOrDefault();
                newGalvozaTrack.LapTimeMaxSec = (ushort)tbMaxSeconds.Value.GetValueOrDefault();
                // The circuit is appended to the end of the document's list, and CurrentCircuit is
                // not changed here.
                _doc.Config.ListeCircuits.CircuitConfig.Add(newGalvozaTrack);
                // The combo box is rebuilt so the new name appears at the last index. Resetting
                // the items clears the selection, which raises SelectionChanged with -1, and that
                // case is ignored.
                refreshComboTracks();
                // The form is reset and Save is disabled, so another track can only be added after
                // pressing "New track" again.
                refreshCircuitTextBoxes();

            }

        }

        /// <summary>
        /// Returns the form to its locked, empty state. Setting IsChecked to false raises the
        /// Unchecked handlers when a box was checked, and those also lock the intermediate fields
        /// and grey their labels. Both callers have already set DataContext to null.
        /// </summary>
        private void refreshCircuitTextBoxes()
        {
            lblErrorGPS.Visibility = Visibility.Hidden;

            tbStartLineLat.IsEnabled = false;
            tbStartLineLong.IsEnabled = false;
            tbStartLineHeadPointLat.IsEnabled = false;
            tbStartLineHeadPointLong.IsEnabled = false;
            lblStartLineHeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
            lblStartLinePoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
            lblTrackName.Foreground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
            tbTrackName.IsEnabled = false;
            cbxInter1.IsChecked = false;
            cbxInter2.IsChecked = false;
            cbxInter3.IsChecked = false;
            cbxInter4.IsChecked = false;
            // Save is unlocked again only by EnableAddingTrack.
            btnSave.IsEnabled = false;

            tbStartLineLat.Text = tbStartLineLong.Text = tbStartLineHeadPointLat.Text = tbStartLineHeadPointLong.Text = tbTrackName.Text = "";
            tbInter1Lat.Text = tbInter1Long.Text = tbInter1HeadPointLat.Text = tbInter1HeadPointLong.Text = "";
            tbInter2Lat.Text = tbInter2Long.Text = tbInter2HeadPointLat.Text = tbInter2HeadPointLong.Text = "";
            tbInter3Lat.Text = tbInter3Long.Text = tbInter3HeadPointLat.Text = tbInter3HeadPointLong.Text = "";
            tbInter4Lat.Text = tbInter4Long.Text = tbInter4HeadPointLat.Text = tbInter4HeadPointLong.Text = "";
            // Clearing the up/down boxes gives null values, and InsertNewTrack reads those as 0.
            tbMinMinutes.Text = tbMinSeconds.Text = tbMaxMinutes.Text = tbMaxSeconds.Text = "";
        }

        /// <summary>
        /// Items.Clear is only allowed on an ItemsControl with no ItemsSource, so the source is
        /// removed first. A new projection is then assigned so the combo box lists the current
        /// circuits.
        /// </summary>
        private void refreshComboTracks()
        {
            cbListTracks.ItemsSource = null;
            cbListTracks.Items.Clear();
            cbListTracks.ItemsSource = _doc.Config.ListeCircuits.CircuitConfig.Select(x => x.Name);
        }

        /// <summary>
        /// Prepares the form to enter a new track. It unlocks the name, the start-line fields, the
        /// four intermediate checkboxes and Save. Intermediate coordinate boxes stay locked until
        /// their checkbox is ticked.
        /// </summary>
        private void EnableAddingTrack()
        {
            DataContext = null;
            tbTrackName.Focus();
            tbStartLineLat.IsEnabled = true;
            tbStartLineLong.IsEnabled = true;
            tbStartLineHeadPointLat.IsEnabled = true;
            tbStartLineHeadPointLong.IsEnabled = true;
            lblStartLineHeadPoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
            lblStartLinePoint.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
            lblTrackName.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
            tbTrackName.IsEnabled = true;
            cbxInter1.IsEnabled = true;
            cbxInter2.IsEnabled = true;
            cbxInter3.IsEnabled = true;
            cbxInter4.IsEnabled = true;
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// The returned task is not awaited, so the handler returns while the dialog is still open.
        /// Exceptions from the dialog and the removal are handled inside DeleteGPSConfiguration.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteGPSConfiguration();
        }

        /// <summary>
        /// Shows a Yes/No/Cancel dialog, and only Yes deletes. No and Cancel both leave the list
        /// unchanged.
        /// </summary>
        private async Task DeleteGPSConfiguration()
        {
            if (cbListTracks.SelectedIndex >= 0)
            {
                // The three button captions come from application resources, so the dialog follows
                // the loaded language.
                MetroDialogSettings dialogSettings = new MetroDialogSettings
                {
                    AffirmativeButtonText = Application.Current.Resources["YesText"].ToString(),
                    NegativeButtonText = Application.Current.Resources["NoText"].ToString(),
                    FirstAuxiliaryButtonText = Application.Current.Resources["CancelText"].ToString()
                };
                try
                {
                    MessageDialogResult result = await DialogManager.ShowMessageAsync(this,
                                                                                      Application.Current.Resources["DeleteGPSConfirmationText"].ToString(), "",
                                                                                      MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, dialogSettings);

                    if (result == MessageDialogResult.Affirmative)
                    {
                        // The form is unbound before RemoveAt so the bindings do not stay attached
                        // to a circuit that has left the list.
                        this.DataContext = null;
                        // The circuit at the combo box's selected index is removed. CurrentCircuit
                        // is left as it was, because the -1 selection raised by the refresh is
                        // ignored.
                        _doc.Config.ListeCircuits.CircuitConfig.RemoveAt(cbListTracks.SelectedIndex);
                        EnableTrackFields();
                        refreshComboTracks();
                        refreshCircuitTextBoxes();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Loads the window's HTML help page, in English when LangueSelected is "US" and in French
        /// otherwise, and shows it in a separate help window. Any failure, such as a missing file,
        /// is only logged along with the base directory and then flushed, and the user sees no
        /// message.
        /// </summary>
        private void HelpMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string applicationDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string path = "";
                if (GalvozaPath.LangueSelected.Equals("US"))
                    path = Path.Combine(applicationDirectory, "documentation\\doc_en\\config_lap_window_en.html");
                else
                    path = Path.Combine(applicationDirectory, "documentation\\doc_fr\\config_lap_window_fr.html");
                // Passing false turns off byte-order-mark detection, so the reader uses its
                // default UTF-8 encoding. The reader is disposed once the whole text has been
                // handed to the help window.
                using (StreamReader sr = new StreamReader(path, false))
                {
                    ContextualHelpWindow win = new ContextualHelpWindow(sr.ReadToEnd());
                    win.Show();
                }
            }
            catch (Exception ex)
            {
                GalvozaLogger.Log("applicationDirectory : " + AppDomain.CurrentDomain.BaseDirectory);
                GalvozaLogger.Log("[MainWindow].HelpMenu_Click() : " + ex.Message);
                GalvozaLogger.Flush();
            }
        }

        /// <summary>
        /// Runs on every close and never cancels it.
        /// </summary>
        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            // A text box still being edited has not handed its value to the binding yet.
            (System.Windows.Input.Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            // The whole circuit list, including CurrentCircuit, is written on each close. The file
            // name is added to PATH_CONFIGS by plain concatenation, so that path must end with a
            // separator.
            _doc.Config.ListeCircuits.SerializeCircuitConfiguration(GalvozaPath.PATH_CONFIGS + "LapConfig.xml");
        }
    }
}
