/*
 * Lets the user edit the document's hardware configuration in a window, and writes it back to the
 * hardware config file when the window closes. The constructor binds the window and two grids to
 * the HardConfig object and fills the key/label dictionaries behind the combo boxes. Loaded, and
 * then the day/night mode selection handler, decide which dictionary feeds the day/night source
 * combo and whether the dimming controls are shown. The TCP device grid turns five numeric columns
 * into combo columns, filters keystrokes in its IP and Port cells by layout, Caps Lock and Shift,
 * and commits each row edit as the current cell moves.
 */
using DashEditor.Model;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using DashEditor.Utils;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;


namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Logique d'interaction pour HardwareConfigurationEditor.xaml
    /// </summary>
    public partial class HardwareConfigurationEditor : MetroWindow
    {   

        /// <summary>
        /// Document whose HardwareConfiguration.HardConfig is edited in place by the bindings and
        /// serialized on close.
        /// </summary>
        private Document _document;
        /// <summary>
        /// Data table names keyed by their position in the data table list; it feeds the day/night
        /// source combo whenever the mode is not the first entry.
        /// </summary>
        private Dictionary<ushort, string> cbData = new Dictionary<ushort, string>();
        /// <summary>
        /// Day/night mode labels keyed 0, 1 and 2; the handlers test SelectedIndex 0 and 2, which
        /// works because the keys were added in that order.
        /// </summary>
        private Dictionary<uint, string> cbDayNightModeVals = new Dictionary<uint, string>();
        /// <summary>
        /// Keys 0 to 7 with their own digits as labels, shared by the day dimming combo, the night
        /// dimming combo and, in the first mode, the day/night source combo.
        /// </summary>
        private Dictionary<ushort, string> cbDayNightSourceVals = new Dictionary<ushort, string>();
        /// <summary>
        /// Labels for the radio activation combo, attached in MetroWindow_Loaded.
        /// </summary>
        private Dictionary<uint, string> cbRadioActivationVals = new Dictionary<uint, string>();

        /// <summary>
        /// Lookups for the TCP device grid: each maps a stored ushort code to the text shown in its
        /// combo column, e.g. Transfer 1 displays as UDP.
        /// </summary>
        private Dictionary<ushort, string> cbConnType = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbConnMode = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbTransfer = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbDeviceType = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbProtocol = new Dictionary<ushort, string>();

        /// <summary>
        /// Names of the document's data tables, in table order; it is only used to build cbData.
        /// </summary>
        List<string> ListeData = new List<string>();

        public HardwareConfigurationEditor(Document docParam)
        {
            InitializeComponent();
            // Pull-up rows come only from the model list, so the grid offers no blank row for
            // adding new ones.
            DgPullUps.CanUserAddRows = false;
            this._document = docParam;
            // Bindings declared in XAML resolve against HardConfig, so edited values are written
            // straight into the document's configuration object.
            this.DataContext = _document.Config.HardwareConfiguration.HardConfig;
            // Both grids show the model's lists directly; edits in a row change the matching list
            // item.
            DgPullUps.ItemsSource = _document.Config.HardwareConfiguration.HardConfig.ListePullUp;
            DgTcpDevices.ItemsSource = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice;

            // Liste of the data
            ListeData = _document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();
            // IndexOf returns the first position of a name, so with distinct names the keys run 0,
            // 1, 2 in table order, matching the combo's list positions.
            foreach (string data in ListeData)
            {
                cbData.Add((ushort)ListeData.IndexOf(data), data);
            }

            // HardwareConfiguration
            // Liste of values for day mode
            for (ushort i = 0; i < 8; ++i)
            {
                // Example: i = 3 adds key 3 with label "3", so the list position, the key and the
                // text all agree.
                cbDayNightSourceVals.Add(i, i.ToString());
            }
            // DisplayMemberPath "Value" shows the dictionary label, while SelectedValuePath "Key"
            // makes SelectedValue the numeric key of the chosen entry.
            cbDayDimming.ItemsSource = cbDayNightSourceVals;
            cbDayDimming.DisplayMemberPath = "Value";
            cbDayDimming.SelectedValuePath = "Key";

            // Liste of values for night mode
            cbNightDimming.ItemsSource = cbDayNightSourceVals;
            cbNightDimming.DisplayMemberPath = "Value";
            cbNightDimming.SelectedValuePath = "Key";

            // Keys 0, 1 and 2 are compared with HardConfig.DayNightMode when Loaded sets
            // SelectedValue, and the labels are the enum member names.
            cbDayNightModeVals.Add(0, eMode.Fix.ToString());
            cbDayNightModeVals.Add(1, eMode.SetDiming.ToString());
            cbDayNightModeVals.Add(2, eMode.DayNight.ToString());

            cbRadioActivationVals.Add(0, "Momentary");
            cbRadioActivationVals.Add(1, "Latched");

            // The five dictionaries below become the item sources of the TCP device grid's combo
            // columns in DgTcpDevices_AutoGeneratingColumn.
            cbConnType.Add(0, "IN");
            cbConnType.Add(1, "OUT");

            cbConnMode.Add(0, "AUTO");
            cbConnMode.Add(1, "MANUAL");

            cbTransfer.Add(0, "TCP");
            cbTransfer.Add(1, "UDP");

            cbDeviceType.Add(0, "DASH");
            cbDeviceType.Add(1, "RTCM");
            cbDeviceType.Add(2, "SWITCH");

            // Only code 0 has a label, so Protocol offers a single choice.
            cbProtocol.Add(0, "GALVOZA");

            // if Formula
            if (_document.Situation.Type.Contains("Formula"))
            {
                // The pull-up grid, the antenna and VRP coordinates, the day/night mode and
                // source, the threshold and the hysteresis become read-only; their values stay
                // visible.
                DgPullUps.IsEnabled = false;
                lblX_Ant.IsEnabled = false;
                tbX_Ant.IsEnabled = false;
                lblY_Ant.IsEnabled = false;
                tbY_Ant.IsEnabled = false;
                lblZ_Ant.IsEnabled = false;
                tbZ_Ant.IsEnabled = false;
                lblX_VRP.IsEnabled = false;
                tbX_VRP.IsEnabled = false;
                lblY_VRP.IsEnabled = false;
                tbY_VRP.IsEnabled = false;
                lblZ_VRP.IsEnabled = false;
                tbZ_VRP.IsEnabled = false;
                lblDayNightMode.IsEnabled = false;
                lblDayNightSource.IsEnabled = false;
                cbDayNightMode.IsEnabled = false;
                cbDayNightSrc.IsEnabled = false;
                lblTreshold.IsEnabled = false;
                tbTreshold.IsEnabled = false;
                lblHysteresis.IsEnabled = false;
                tbHysteresis.IsEnabled = false;
            }
            // The dimming controls start hidden and only MetroWindow_Loaded or the mode handler
            // shows them, when the third mode is selected; Hidden keeps their layout space, so the
            // form does not shift.
            lblDayDimming.Visibility = Visibility.Hidden;
            lblNightDimming.Visibility = Visibility.Hidden;
            cbDayDimming.Visibility = Visibility.Hidden;
            cbNightDimming.Visibility = Visibility.Hidden;
        }

        private void DgPullUps_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if(e.PropertyName == "ID")
            {
                e.Column.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Combo sources that depend on the stored mode are set here rather than in the
        /// constructor; the resulting selection decides which list the source combo gets.
        /// </summary>
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // DashHardwareConfiguration
            cbDayNightMode.ItemsSource = cbDayNightModeVals;
            cbDayNightMode.DisplayMemberPath = "Value";
            cbDayNightMode.SelectedValuePath = "Key";
            // The stored mode is matched against the dictionary keys, and that match determines
            // the SelectedIndex tested just below.
            if (_document.Config.HardwareConfiguration.HardConfig!=null)
                cbDayNightMode.SelectedValue = _document.Config.HardwareConfiguration.HardConfig.DayNightMode;

            // Same branching as cbDayNightMode_SelectionChanged, applied once to the values
            // already stored in the document.
            if(cbDayNightMode.SelectedIndex == 0)
            {
                // Setting ItemsSource to null first drops the previous items and selection before
                // the other dictionary is attached.
                cbDayNightSrc.ItemsSource = null;
                cbDayNightSrc.ItemsSource = cbDayNightSourceVals;
                cbDayNightSrc.DisplayMemberPath = "Value";
                cbDayNightSrc.SelectedValuePath = "Key";
                // The stored source is applied as a list position, which equals the key because
                // both dictionaries are keyed by position; e.g. DayNightSource 3 selects "3" here,
                // or the fourth data name in the other branch.
                if(_document.Config.HardwareConfiguration.HardConfig != null)
                    cbDayNightSrc.SelectedIndex = _document.Config.HardwareConfiguration.HardConfig.DayNightSource;
            }
            else
            {
                cbDayNightSrc.ItemsSource = null;
                cbDayNightSrc.ItemsSource = cbData;
                cbDayNightSrc.DisplayMemberPath = "Value";
                cbDayNightSrc.SelectedValuePath = "Key";
                if (_document.Config.HardwareConfiguration.HardConfig != null)
                    cbDayNightSrc.SelectedIndex = _document.Config.HardwareConfiguration.HardConfig.DayNightSource;
            }
            // Nothing hides the dimming controls here because the constructor has already hidden
            // them.
            if (cbDayNightMode.SelectedIndex == 2)
            {
                lblDayDimming.Visibility = Visibility.Visible;
                lblNightDimming.Visibility = Visibility.Visible;
                cbDayDimming.Visibility = Visibility.Visible;
                cbNightDimming.Visibility = Visibility.Visible;
            }

            // Radio activation keys 0 and 1 map to Momentary and Latched.
            cbRadioActivation.ItemsSource = cbRadioActivationVals;
            cbRadioActivation.DisplayMemberPath = "Value";
            cbRadioActivation.SelectedValuePath = "Key";
        }

        /// <summary>
        /// Runs whenever the day/night mode changes; it switches the source list and toggles the
        /// dimming controls so the form matches the chosen mode.
        /// </summary>
        private void cbDayNightMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first mode picks its source from the fixed 0 to 7 range; every other mode picks
            // a data table entry by its position.
            if (cbDayNightMode.SelectedIndex == 0)
            {
                cbDayNightSrc.ItemsSource = null;
                cbDayNightSrc.ItemsSource = cbDayNightSourceVals;
                cbDayNightSrc.DisplayMemberPath = "Value";
                cbDayNightSrc.SelectedValuePath = "Key";
                // After each switch the stored DayNightSource is reselected by position, so the
                // same number maps to a different entry depending on which list is attached.
                if (_document.Config.HardwareConfiguration.HardConfig!=null)
                    cbDayNightSrc.SelectedIndex = _document.Config.HardwareConfiguration.HardConfig.DayNightSource;
            }
            else
            {
                cbDayNightSrc.ItemsSource = null;
                cbDayNightSrc.ItemsSource = cbData;
                cbDayNightSrc.DisplayMemberPath = "Value";
                cbDayNightSrc.SelectedValuePath = "Key";
                if (_document.Config.HardwareConfiguration.HardConfig != null)
                    cbDayNightSrc.SelectedIndex = _document.Config.HardwareConfiguration.HardConfig.DayNightSource;
            }

            // Day and night dimming only apply to the third mode and are hidden for the other two.
            if (cbDayNightMode.SelectedIndex == 2)
            {
                lblDayDimming.Visibility = Visibility.Visible;
                lblNightDimming.Visibility = Visibility.Visible;
                cbDayDimming.Visibility = Visibility.Visible;
                cbNightDimming.Visibility = Visibility.Visible;
            }
            else
            {
                lblDayDimming.Visibility = Visibility.Hidden;
                lblNightDimming.Visibility = Visibility.Hidden;
                cbDayDimming.Visibility = Visibility.Hidden;
                cbNightDimming.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Opens the contextual help page for this window in the selected language.
        /// </summary>
        private void HelpMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Help files sit under the application's base directory, not the current working
                // directory.
                string applicationDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string helpPath = "";
                // Only "US" selects the English page; any other language value falls back to the
                // French page.
                if (GalvozaPath.LangueSelected.Equals("US"))
                {
                    helpPath = System.IO.Path.Combine(applicationDirectory, "documentation\\doc_en\\hardware_config_en.html");
                }
                else
                {
                    helpPath = System.IO.Path.Combine(applicationDirectory, "documentation\\doc_fr\\hardware_config_fr.html");
                }

                // The whole HTML file is read into a string and handed to the help window, so the
                // reader is disposed as soon as the window has its content.
                using (StreamReader sr = new StreamReader(helpPath, false))
                {
                    var helpWindow = new ContextualHelpWindow(sr.ReadToEnd());
                    helpWindow.Show();
                }
            }
            catch (Exception err)
            {
                // A missing or unreadable file, or any other exception, is only logged with the
                // base directory and the message; the user sees no error.
                GalvozaLogger.Log("applicationDirectory : " + AppDomain.CurrentDomain.BaseDirectory);
                GalvozaLogger.Log("[MainWindow].HelpMenu_Click() : " + err.Message);
                GalvozaLogger.Flush();
            }
        }

        /// <summary>
        /// Replaces five numeric columns of the TCP device grid with combo columns that show labels
        /// but store the ushort key in the device object.
        /// </summary>
        private void DgTcpDevices_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Applies to every generated column; the combo branches replace e.Column, so they set
            // their own MinWidth again.
            e.Column.MinWidth = 30;

            if (e.PropertyName == "ConnType")
            {
                // A fresh column object is needed for each property because each one binds to a
                // different source and property.
                var referenceComboBox = new AutoCommitComboBoxColumn();

                e.Column = referenceComboBox;

                referenceComboBox.ItemsSource = cbConnType;
                referenceComboBox.DisplayMemberPath = "Value";
                referenceComboBox.SelectedValuePath = "Key";

                // SelectedValueBinding writes the chosen Key back to the row's ConnType, while
                // SelectedValuePath "Key" tells the column which part of the entry to store.
                referenceComboBox.SelectedValueBinding = new Binding("ConnType");

                e.Column.Header = "ConnType";
                // A new cell style stretches the combo across the whole cell instead of sizing it
                // to its content.
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                // ConnType and ConnMode get a minimum width of 50, while the other combo columns
                // keep 30.
                e.Column.MinWidth = 50;
            }

            if (e.PropertyName == "ConnMode")
            {
                var referenceComboBox = new AutoCommitComboBoxColumn();

                e.Column = referenceComboBox;

                referenceComboBox.ItemsSource = cbConnMode;
                referenceComboBox.DisplayMemberPath = "Value";
                referenceComboBox.SelectedValuePath = "Key";

                referenceComboBox.SelectedValueBinding = new Binding("ConnMode");

                e.Column.Header = "ConnMode";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                e.Column.MinWidth = 50;
            }

            // Transfer codes 0 and 1 are stored and displayed as TCP and UDP.
            if (e.PropertyName == "Transfer")
            {
                var referenceComboBox = new AutoCommitComboBoxColumn();
                e.Column = referenceComboBox;

                referenceComboBox.ItemsSource = cbTransfer;
                referenceComboBox.DisplayMemberPath = "Value";
                referenceComboBox.SelectedValuePath = "Key";

                referenceComboBox.SelectedValueBinding = new Binding("Transfer");

                e.Column.Header = "Transfer";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                e.Column.MinWidth = 30;
            }

            // Device type codes 0 to 2 map to DASH, RTCM and SWITCH.
            if (e.PropertyName == "DeviceType")
            {
                var referenceComboBox = new AutoCommitComboBoxColumn();

                e.Column = referenceComboBox;

                referenceComboBox.ItemsSource = cbDeviceType;
                referenceComboBox.DisplayMemberPath = "Value";
                referenceComboBox.SelectedValuePath = "Key";

                referenceComboBox.SelectedValueBinding = new Binding("DeviceType");

                e.Column.Header = "DeviceType";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                e.Column.MinWidth = 30;
            }

            // Protocol only lists code 0, so this column can only be set to that value.
            if (e.PropertyName == "Protocol")
            {
                var referenceComboBox = new AutoCommitComboBoxColumn();

                e.Column = referenceComboBox;

                referenceComboBox.ItemsSource = cbProtocol;
                referenceComboBox.DisplayMemberPath = "Value";
                referenceComboBox.SelectedValuePath = "Key";

                referenceComboBox.SelectedValueBinding = new Binding("Protocol");

                e.Column.Header = "Protocol";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                e.Column.MinWidth = 30;
            }
        }

        /// <summary>
        /// Blocks unwanted keys in the IP and Port cells by marking the key event handled before
        /// the cell editor receives it; every other column gets no filtering.
        /// </summary>
        private void DgTcpDevices_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Without a current cell no key is filtered.
            if (this.DgTcpDevices.CurrentCell.Column == null)
                return;

            if (this.DgTcpDevices.CurrentCell.Column.Header.ToString().Equals("IP"))
            {

                //###############################################################################################
                //    On caractérise le clavier utilisé et l'état "capslock".
                //###############################################################################################
                bool CAPSLOCK_STATE = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.Capital);

                //###############################################################################################
                //    Azerty ou not
                //###############################################################################################
                if (System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture.Name.Equals("fr-FR"))
                {
                    // On an AZERTY layout the top-row digits need Shift unless Caps Lock is on,
                    // and Shift with Caps Lock on gives the symbols again.
                    if (CAPSLOCK_STATE)
                    {
                        // Caps Lock plus Shift makes the top row produce symbols, so only keypad
                        // digits, Decimal, Delete, Backspace, Left and Right get through.
                        if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                        {
                            if (e.Key != Key.Decimal &&
                                 (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Delete && e.Key != Key.Back &&
                                  e.Key != Key.Left && e.Key != Key.Right))
                            {
                                e.Handled = true;
                            }
                        }

                        else
                        {
                            // Caps Lock alone makes the top row produce digits, so D0 to D9 and
                            // the period are accepted as well as the keypad and editing keys.
                            if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back &&
                                 e.Key != Key.Decimal && (e.Key < Key.D0 || e.Key > Key.D9) &&
                                 (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Left && e.Key != Key.Right))
                            {
                                e.Handled = true;
                            }
                        }

                    }
                    else
                    {
                        // Caps Lock is off here, so holding Shift is what turns the top row into
                        // digits.
                        if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) && e.Key != Key.Delete && e.Key != Key.Back)
                        {
                            // A Shift press itself is let through so it can be combined with the
                            // digit that follows.
                            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                            {
                                return;
                            }
                            if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back &&
                               e.Key != Key.Decimal && (e.Key < Key.D0 || e.Key > Key.D9) &&
                               (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                               (e.Key != Key.Left && e.Key != Key.Right))
                            {
                                e.Handled = true;
                            }
                        }

                        else
                        {
                            // Without Shift or Caps Lock the AZERTY top row produces symbols, so
                            // only the keypad, Decimal and editing keys are accepted.
                            if (e.Key != Key.Decimal &&
                                 (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Delete && e.Key != Key.Back &&
                                  e.Key != Key.Left && e.Key != Key.Right))
                            {
                                e.Handled = true;
                            }
                        }
                    }
                }

                //###############################################################################################
                //    Qwerty
                //###############################################################################################
                else
                {
                    // On other layouts the top-row digits and the period are accepted with Caps Lock
                    // on or off, as are the keypad, Decimal and editing keys.
                    if (CAPSLOCK_STATE)
                    {
                        // Any key outside this list, including Tab, Enter, Home and End, is
                        // swallowed while the current cell is in the IP column.
                        if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back &&
                                 e.Key != Key.Decimal && (e.Key < Key.D0 || e.Key > Key.D9) &&
                                 (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Left && e.Key != Key.Right))
                        {
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back &&
                                 e.Key != Key.Decimal && (e.Key < Key.D0 || e.Key > Key.D9) &&
                                 (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Left && e.Key != Key.Right))
                        {
                            e.Handled = true;
                        }
                    }
                }
            }


            // Port follows the same layout rules as IP, but Decimal is never in its accepted list,
            // so the keypad separator is always blocked.
            if (this.DgTcpDevices.CurrentCell.Column.Header.ToString().Equals("Port"))
            {

                //###############################################################################################
                //    On caractérise le clavier utilisé et l'état "capslock".
                //###############################################################################################
                bool CAPSLOCK_STATE = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.Capital);

                //###############################################################################################
                //    Azerty ou not
                //###############################################################################################
                if (System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture.Name.Equals("fr-FR"))
                {
                    if (CAPSLOCK_STATE)
                    {
                        // With Caps Lock and Shift on AZERTY, only keypad digits, Delete,
                        // Backspace, Left and Right pass.
                        if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                        {
                            if ((e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Delete && e.Key != Key.Back &&
                                  e.Key != Key.Left && e.Key != Key.Right))
                            {
                                e.Handled = true;
                                return;
                            }
                        }

                        else
                        {
                            // Unlike IP, the keypad Decimal key is missing from this list, so it
                            // is blocked while the top-row period is still accepted.
                            if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back &&
                                (e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Left && e.Key != Key.Right))
                            {
                                e.Handled = true;
                                return;
                            }
                        }

                    }
                    else
                    {
                        if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                        {
                            // A Shift press itself is not filtered, so the digit typed with Shift
                            // can follow.
                            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                            {
                                return;
                            }
                            if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back &&
                                (e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Left && e.Key != Key.Right))
                            {
                                e.Handled = true;
                                return;
                            }
                        }

                        else
                        {
                            // Without Shift or Caps Lock only keypad digits and the editing keys
                            // reach a Port cell.
                            if ((e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Delete && e.Key != Key.Back &&
                                  e.Key != Key.Left && e.Key != Key.Right))
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                    }
                }

                //###############################################################################################
                //    Qwerty
                //###############################################################################################
                else
                {
                    // Outside fr-FR, Caps Lock makes no difference: both branches accept the same
                    // top-row digits, period, keypad digits, Shift and editing keys.
                    if (CAPSLOCK_STATE)
                    {
                        if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back &&
                                 (e.Key < Key.D0 || e.Key > Key.D9) &&
                                 (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Left && e.Key != Key.Right))
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    else
                    {
                        if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back &&
                                 (e.Key < Key.D0 || e.Key > Key.D9) &&
                                 (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                                 (e.Key != Key.Left && e.Key != Key.Right))
                        {
                            e.Handled = true;
                        }

                    }
                }
            }
        }


        private void DgTcpDevices_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers show the zero-based row position, so the first device is labelled 0.
            e.Row.Header = e.Row.GetIndex().ToString();
        }

        private void DgTcpDevices_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// Each time the current cell moves, the pending row edit is committed and edit mode is
        /// left, so the device object in ListeTcpDevice holds the new value before the next cell is
        /// edited.
        /// </summary>
        private void DgTcpDevices_CurrentCellChanged(object sender, EventArgs e)
        {
            this.DgTcpDevices.SelectedCells.Clear();
            this.DgTcpDevices.CommitEdit(DataGridEditingUnit.Row, true);
        }


        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A text box still being edited has not handed its value to the binding yet.
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            // Every close writes the configuration to the hardware config path; this class has no
            // step that discards the edits made in the window.
            _document.Config.HardwareConfiguration.SerializeHardwareConfiguration(GalvozaPath.PATH_CONFIGS_HARDWARECONFIG);
        }
    }
}
