/*
 * Edits the CAN part of a Document's configuration in one window, with four grids (RX frames, TX
 * frames, requests and the TX table) bound straight to the document's lists, so every grid edit
 * changes the model in place. The constructor fills lookup dictionaries whose ushort keys are what
 * combo-box cells store and whose strings are what those cells show. The AutoGeneratingColumn
 * handlers then swap plain generated columns for those combo columns as each grid builds itself.
 * Row-loading handlers cap row counts, key handlers limit typing to hex, and right-click menus
 * delete TX-table rows or TX frames, renumbering IDTx references after a frame goes. Closing
 * commits pending edits, drops TX frames whose ID is empty and serializes the CAN configuration to
 * the configuration's XML file.
 */
namespace DashEditor.Views.Windows
{
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using System;
    using System.Windows;
    using System.Collections.Generic;
    using System.Linq;
    using DashEditor.Utils;
    using System.Windows.Controls;
    using System.Windows.Data;
    using DashEditor.Model;
    using System.IO;
    using System.Windows.Input;

    /// <summary>
    /// Logique d'interaction pour CanConfigurationEditor.xaml
    /// </summary>
    public partial class CanConfigurationEditor : MetroWindow
    {
        /// <summary>
        /// The document whose CanConfiguration, data table, hardware TCP devices and Situation
        /// flags every handler reads or changes; it is set once in the constructor.
        /// </summary>
        private Document _document;
        /// <summary>
        /// Number of TCP devices in the hardware configuration, read once in the constructor; the
        /// TX-frame Dest1..Dest14 columns compare against it to decide which are visible.
        /// </summary>
        private int nbTCPDevices;
        /// <summary>
        /// Each of these dictionaries feeds a combo box or combo column used with DisplayMemberPath
        /// "Value" and SelectedValuePath "Key", so the ushort key is what lands in the model and
        /// the string is only the label.
        /// </summary>
        Dictionary<ushort, string> cbAlignmentVals = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbSrcValueVals = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbSpeedVals = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbCanFreqAcquiVals = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbLengthVals = new Dictionary<ushort, string>();
        /// <summary>
        /// Same content as cbSrcValueVals but keyed by uint, used by the requests grid's DataAck
        /// column.
        /// </summary>
        Dictionary<uint, string> cbDataAck = new Dictionary<uint, string>();
        Dictionary<ushort, string> cbSource = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbIdTx = new Dictionary<ushort, string>();
        /// <summary>
        /// Size choices for TX-table entries; the label gives a byte count, and the float variant
        /// shows "4f".
        /// </summary>
        Dictionary<ushort, string> cbCanSizeVals = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbCanPosVals = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbLedMode = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbShiftVals = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbShift_DirVals = new Dictionary<ushort, string>();
        /// <summary>
        /// Feeds the window-level alignment combo box; each key is paired with the other order's
        /// name as its label.
        /// </summary>
        Dictionary<ushort, string> cbAlignmentValsForCan = new Dictionary<ushort, string>();
        /// <summary>
        /// Data-source choices for the TX table's Data column, keyed by position in
        /// ListeDataTXTable, where "VALUE" sits first when the data table lacks it.
        /// </summary>
        Dictionary<ushort, string> cbSrcValueValsTXTable = new Dictionary<ushort, string>();
        Dictionary<ushort, string> cbMaskOperator = new Dictionary<ushort, string>();

        /// <summary>
        /// Names from the data table with "OFF" forced to the front when absent; positions in this
        /// list become the keys of cbSrcValueVals and cbDataAck.
        /// </summary>
        List<string> ListeData = new List<string>();
        /// <summary>
        /// IDs of the TX frames in frame order, rebuilt whenever cbIdTx is rebuilt; its positions
        /// are the keys the TX table's IDTx column stores.
        /// </summary>
        List<string> ListeIDTx = new List<string>();
        /// <summary>
        /// Data-table names for the TX table with "VALUE" put first when missing.
        /// </summary>
        List<string> ListeDataTXTable = new List<string>();
        /// <summary>
        /// Row caps for the editable grids; LoadingRow stops adding when a grid reaches cap + 1
        /// items, and Loaded disables adding when a grid already holds more than the cap.
        /// </summary>
        private int maxRXFrames = 32;
        private int maxGears = 10;
        private int maxValuesBinding = 5;
        private int maxTXFrames = 50;
        private int maxRequests = 50;
        /// <summary>
        /// TX-table row captured by the last right-click on that grid, removed by SupprimerLigne
        /// and then reset to null.
        /// </summary>
        private GalvozaTxTable SelectedTX;
        /// <summary>
        /// Index of the row under the pointer at the last right-click on either grid, or -1 when
        /// the pointer was over no row.
        /// </summary>
        private int rowIndex = -1;
        /// <summary>
        /// TX frame captured by the last right-click on the TX-frames grid, removed by
        /// SupprimerLigneTXFrame and then reset to null.
        /// </summary>
        private GalvozaTxFrame SelectedTXFrame;
        /// <summary>
        /// Constructeur de l'éditeur CAN
        /// </summary>
        public CanConfigurationEditor(Document docParam)
        {
            // Any exception during setup is logged and swallowed, so the window still opens, but
            // the steps after the failing one are skipped and their combo lists stay partly
            // filled.
            try
            {
                InitializeComponent();
                _document = docParam;

                // Bindings declared in the window's markup resolve against the CAN configuration
                // object itself, not the Document.
                this.DataContext = _document.Config.CanConfiguration.CanConfig;


                // The grids take the model lists directly as ItemsSource, so adding, editing or
                // removing rows changes the Document's lists with no copy-back step.
                DgRxFrames.ItemsSource = _document.Config.CanConfiguration.CanConfig.ListeRxFrames;
                DgTXFrames.ItemsSource = _document.Config.CanConfiguration.CanConfig.ListeTxFrames;
                DgRequests.ItemsSource = _document.Config.CanConfiguration.CanConfig.ListeRequests;
                DgTXTable.ItemsSource = _document.Config.CanConfiguration.CanConfig.ListeTxTable;

                // Counted once here, so TCP devices added after the window opens do not change
                // which Dest columns show.
                nbTCPDevices = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice.Count;

                // Builds the display names in data-table order; for example, names Rpm and Speed
                // become ["OFF", "Rpm", "Speed"] after the insert below.
                ListeData = _document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();

                ListeDataTXTable = _document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();

                // List.Find returns null when no element matches, so "OFF" is inserted at position
                // 0 only when the data table has no entry of that name; an existing "OFF" keeps
                // its own position.
                if (ListeData.Find(x => x == "OFF") == null)
                {
                    ListeData.Insert(0, "OFF");

                }
                // Same rule for the TX-table list with "VALUE": it goes to the front only if no
                // data-table entry already carries that name.
                if(ListeDataTXTable.Find(x => x == "VALUE") == null)
                {
                    ListeDataTXTable.Insert(0, "VALUE");
                }

                // Keys are positions, not stable IDs: with ["OFF", "Rpm", "Speed"], Rpm is stored
                // as 1, and reordering or inserting data-table entries shifts which name a stored
                // key shows.
                foreach (var item in ListeData)
                {
                    // IndexOf returns the first position holding the name, which is the loop's own
                    // position as long as the names are distinct.
                    cbSrcValueVals.Add((ushort)ListeData.IndexOf(item), item);
                    // cbDataAck gets the same position-to-name pairs, only with uint keys for the
                    // DataAck column.
                    cbDataAck.Add((ushort)ListeData.IndexOf(item), item);

                }

                // TX-table data keys follow the same position rule, against ListeDataTXTable, so 0
                // is "VALUE" when it was inserted.
                foreach (var item in ListeDataTXTable)
                {
                    cbSrcValueValsTXTable.Add((ushort)ListeDataTXTable.IndexOf(item), item);

                }


                // Frame IDs in list order; a table row's IDTx value is one of these positions.
                ListeIDTx = _document.Config.CanConfiguration.CanConfig.ListeTxFrames.Select(x => x.ID).ToList();


                // Distinct plus IndexOf keys each ID by its first position; IDs ["100", "200",
                // "100"] give {0: "100", 1: "200"}, and position 2 gets no entry.
                foreach (var item in ListeIDTx.Distinct())
                {
                    // The ushort cast wraps above 65535, far beyond the 50-frame cap.
                    cbIdTx.Add((ushort)ListeIDTx.IndexOf(item), item);
                }



                // Keys are the eCanSpeed values cast to ushort and labels are the kbit/s figures,
                // so the model's CAN speed is stored as the enum value.
                cbSpeedVals.Add((ushort)eCanSpeed.CanSpeed_1000K, "1000");
                cbSpeedVals.Add((ushort)eCanSpeed.CanSpeed_800K, "800");
                cbSpeedVals.Add((ushort)eCanSpeed.CanSpeed_500K, "500");
                cbSpeedVals.Add((ushort)eCanSpeed.CanSpeed_250K, "250");
                cbSpeedVals.Add((ushort)eCanSpeed.CanSpeed_125K, "125");
                cbSpeedVals.Add((ushort)eCanSpeed.CanSpeed_100K, "100");
                cbSpeedVals.Add((ushort)eCanSpeed.CanSpeed_50K, "50");
                cbSpeedVals.Add((ushort)eCanSpeed.CanSpeed_20K, "20");

                // A Dictionary enumerates as KeyValuePair items, which is why Value is shown and
                // Key is selected.
                cbCANSpeed.ItemsSource = cbSpeedVals;
                cbCANSpeed.DisplayMemberPath = "Value";
                cbCANSpeed.SelectedValuePath = "Key";

                // Keys 0..7 are codes, not rates: key 3 shows "5 Hz" and key 7 shows "100 Hz".
                // Both the TX-frame Frequency column and the request Freq column store these
                // codes.
                cbCanFreqAcquiVals.Add(0, "OFF");
                cbCanFreqAcquiVals.Add(1, "1 Hz");
                cbCanFreqAcquiVals.Add(2, "2 Hz");
                cbCanFreqAcquiVals.Add(3, "5 Hz");
                cbCanFreqAcquiVals.Add(4, "10 Hz");
                cbCanFreqAcquiVals.Add(5, "20 Hz");
                cbCanFreqAcquiVals.Add(6, "50 Hz");
                cbCanFreqAcquiVals.Add(7, "100 Hz");

                // Request data length from 0 to 8 bytes; each key equals its label.
                cbLengthVals.Add(0, "0");
                cbLengthVals.Add(1, "1");
                cbLengthVals.Add(2, "2");
                cbLengthVals.Add(3, "3");
                cbLengthVals.Add(4, "4");
                cbLengthVals.Add(5, "5");
                cbLengthVals.Add(6, "6");
                cbLengthVals.Add(7, "7");
                cbLengthVals.Add(8, "8");

                // Which reading of a data value a TX-table entry sends: actual, minimum or
                // maximum.
                cbSource.Add((ushort)eCan_TableTxSource.Actual, "Actual");
                cbSource.Add((ushort)eCan_TableTxSource.Min, "Min");
                cbSource.Add((ushort)eCan_TableTxSource.Max, "Max");



                // Keys are eCan_Tx_Size values; labels read 1, 2 or 4 bytes, with "4f" for the
                // 32-bit float size.
                cbCanSizeVals.Add((ushort)eCan_Tx_Size.Size_8, "1");
                cbCanSizeVals.Add((ushort)eCan_Tx_Size.Size_16, "2");
                cbCanSizeVals.Add((ushort)eCan_Tx_Size.Size_32, "4");
                cbCanSizeVals.Add((ushort)eCan_Tx_Size.Size_32Float, "4f");

                // Byte position choices 0..7 for a TX-table entry, keyed by eCan_Tx_Position.
                cbCanPosVals.Add((ushort)eCan_Tx_Position.Pos_0, "0");
                cbCanPosVals.Add((ushort)eCan_Tx_Position.Pos_1, "1");
                cbCanPosVals.Add((ushort)eCan_Tx_Position.Pos_2, "2");
                cbCanPosVals.Add((ushort)eCan_Tx_Position.Pos_3, "3");
                cbCanPosVals.Add((ushort)eCan_Tx_Position.Pos_4, "4");
                cbCanPosVals.Add((ushort)eCan_Tx_Position.Pos_5, "5");
                cbCanPosVals.Add((ushort)eCan_Tx_Position.Pos_6, "6");
                cbCanPosVals.Add((ushort)eCan_Tx_Position.Pos_7, "7");

                // Choices for the window-level LED mode combo box, bound in the Loaded handler.
                cbLedMode.Add((ushort)eCanLedMode._Standard, "Standard");
                cbLedMode.Add((ushort)eCanLedMode._Compact, "Compact");

                // Byte-order choices for the TX-frame DataOrder column, where each key is shown
                // with its own name.
                cbAlignmentVals.Add((ushort)eOrder.MSB_LSB, eOrder.MSB_LSB.ToString());
                cbAlignmentVals.Add((ushort)eOrder.LSB_MSB, eOrder.LSB_MSB.ToString());

                // Here the labels are crossed: the key for MSB_LSB is shown as "LSB_MSB" and the
                // other way round, and this dictionary feeds the window-level alignment combo box.
                cbAlignmentValsForCan.Add((ushort)eOrder.MSB_LSB, eOrder.LSB_MSB.ToString());
                cbAlignmentValsForCan.Add((ushort)eOrder.LSB_MSB, eOrder.MSB_LSB.ToString());

                // Shift amounts 0..31 keyed by eCan_Tx_Shift, with each label giving the count.
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_0, "0");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_1, "1");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_2, "2");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_3, "3");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_4, "4");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_5, "5");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_6, "6");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_7, "7");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_8, "8");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_9, "9");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_10, "10");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_11, "11");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_12, "12");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_13, "13");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_14, "14");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_15, "15");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_16, "16");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_17, "17");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_18, "18");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_19, "19");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_20, "20");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_21, "21");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_22, "22");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_23, "23");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_24, "24");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_25, "25");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_26, "26");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_27, "27");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_28, "28");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_29, "29");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_30, "30");
                cbShiftVals.Add((ushort)eCan_Tx_Shift.Shift_31, "31");

                // Shift direction for a TX-table entry, towards the most or least significant bit.
                cbShift_DirVals.Add((ushort)eCan_Tx_Shift_Dir.To_msb, "To-msb");
                cbShift_DirVals.Add((ushort)eCan_Tx_Shift_Dir.To_lsb, "To-lsb");

                // Operator applied with the mask of a TX-table entry, AND or OR.
                cbMaskOperator.Add((ushort)eCan_Tx_MaskOperator.AND, "AND");
                cbMaskOperator.Add((ushort)eCan_Tx_MaskOperator.OR, "OR");

            }
            catch (Exception Ex)
            {
                // Only the message text is logged; the window is not closed on failure.
                GalvozaLogger.Log("[CanConfigurationEditor].CanConfigurationEditor() : " + Ex.Message);
            }
        }

        /// <summary>
        /// Runs for each row as the RX grid builds it; it hides the RX area for encrypted
        /// documents, numbers the row headers from 0 and enforces the RX row cap.
        /// </summary>
        private void DgRxFrames_LoadingRow(object sender, DataGridRowEventArgs e)
        {

            // For an encrypted document the RX grid, its border and its layout column are
            // collapsed; a zero-width column keeps the space from staying reserved.
            if (_document.Situation.iscrypted)
            {
                DgRxFrames.Visibility = Visibility.Hidden;
                BorderRxFrames.Visibility = Visibility.Hidden;
                RXColumn.Width = new GridLength(0);

            }

            // Headers show the zero-based row index, so after deletions the numbers follow the
            // current order, not the original one.
            e.Row.Header = e.Row.GetIndex().ToString();

            // DataGrid.Items implements IEditableCollectionView, which exposes whether a new row
            // is pending and lets it be committed.
            System.ComponentModel.IEditableCollectionView items = DgRxFrames.Items;
            // With maxRXFrames 32, once the item count reaches 33 while a new row is still being
            // added, that row is committed and adding is switched off, so the grid stops growing.
            if (DgRxFrames.Items.Count == maxRXFrames + 1 && items.IsAddingNew)
            {

                items.CommitNew();
                DgRxFrames.CanUserAddRows = false;
            }


        }

        /// <summary>
        /// Runs once the window is shown: it disables adding on grids already over their caps,
        /// binds the alignment and LED-mode combo boxes, selects the stored alignment and reloads
        /// ListeData.
        /// </summary>
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The cap check here uses "more than", so a grid loaded with exactly the cap still
            // shows the new-row placeholder until LoadingRow reaches cap + 1.
            if (DgRxFrames.Items.Count > maxRXFrames)
            {
                DgRxFrames.CanUserAddRows = false;
            }
            if (DgTXFrames.Items.Count > maxTXFrames)
            {
                DgTXFrames.CanUserAddRows = false;
            }
            if (DgRequests.Items.Count > maxRequests)
            {
                DgRequests.CanUserAddRows = false;
            }

            // Uses the crossed-label dictionary, so the stored Alignment key selects the entry
            // named after the other order.
            cbAlignment.ItemsSource = cbAlignmentValsForCan;
            cbAlignment.DisplayMemberPath = "Value";
            cbAlignment.SelectedValuePath = "Key";

            // LED mode binds the same way; its selected value comes from markup bindings against
            // the DataContext.
            cbLedCanMode.ItemsSource = cbLedMode;
            cbLedCanMode.DisplayMemberPath = "Value";
            cbLedCanMode.SelectedValuePath = "Key";

            // Setting SelectedValue picks the KeyValuePair whose Key equals the stored value; a
            // value with no matching key leaves nothing selected.
            if (_document.Config.CanConfiguration.CanConfig != null)
            {
                // The Alignment value is the key of one of the KeyValuePair items.
                cbAlignment.SelectedValue = _document.Config.CanConfiguration.CanConfig.Alignment;
            }
            /******datatable *******/
            ListeData = _document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();

            // Same "OFF"-first rule as in the constructor, applied to the freshly reloaded names.
            if (ListeData.Find(x => x == "OFF") == null)
            {
                ListeData.Insert(0, "OFF");

            }

        }

        /// <summary>
        /// Numbers TX-frame rows from 0 and caps the grid at maxTXFrames, as the RX handler does,
        /// but never hides the grid.
        /// </summary>
        private void DgTXFrames_LoadingRow(object sender, DataGridRowEventArgs e)
        {

            e.Row.Header = e.Row.GetIndex().ToString();

            System.ComponentModel.IEditableCollectionView items = DgTXFrames.Items;
            // With maxTXFrames 50, reaching 51 items while a new row is pending commits that row
            // and turns adding off.
            if (DgTXFrames.Items.Count == maxTXFrames + 1 && items.IsAddingNew)
            {

                items.CommitNew();
                DgTXFrames.CanUserAddRows = false;
            }


        }

        /// <summary>
        /// Numbers request rows, hides the request area for encrypted documents and caps requests
        /// at maxRequests.
        /// </summary>
        private void DgRequests_LoadingRow(object sender, DataGridRowEventArgs e)
        {

            // Collapses the request grid's layout row to zero height when the document is
            // encrypted, mirroring the RX handling.
            if (_document.Situation.iscrypted)
            {
                DgRequests.Visibility = Visibility.Hidden;
                BorderDgRequests.Visibility = Visibility.Hidden;
                RqstRow.Height = new GridLength(0);

            }


            e.Row.Header = e.Row.GetIndex().ToString();

            System.ComponentModel.IEditableCollectionView items = DgRequests.Items;
            // With maxRequests 50, the cap triggers at 51 items while a new row is pending.
            if (DgRequests.Items.Count == maxRequests + 1 && items.IsAddingNew)
            {

                items.CommitNew();
                DgRequests.CanUserAddRows = false;
            }


        }

        /// <summary>
        /// Shapes TX-frame columns as the grid generates them: hides IntegerID, turns
        /// Channel01..04, Frequency and DataOrder into combo columns, and names or hides
        /// Dest1..Dest14 from the TCP device list.
        /// </summary>
        private void DgTXFrames_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {

            // When the data table list is null the handler returns before any change, so every
            // column is generated with its defaults.
            if (_document.Config.ListeDataTable.ListeDataTable == null)
            {
                return;
            }
            // Applies to every column that reaches this point, including the Dest columns that are
            // hidden below.
            e.Column.MinWidth = 50;

            var ListeDataTableTemp = _document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();

            if (ListeDataTableTemp.Find(x => x == "OFF") == null)
            {
                ListeDataTableTemp.Add("OFF");

            }

            // Setting e.Cancel stops the column from being added at all; the Visibility set just
            // before has no further effect.
            if (e.PropertyName == "IntegerID")
            {
                e.Column.Visibility = Visibility.Hidden;
                // The model's IntegerID therefore never appears as a column in this grid.
                e.Cancel = true;
            }

            // Each channel column becomes a combo whose stored value is a ListeData position, such
            // as 1 for the first data name after "OFF".
            if (e.PropertyName == "Channel01")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();

                e.Column = comboBoxColumn;

                comboBoxColumn.ItemsSource = cbSrcValueVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Channel01");
                // The header joins the "ChannelText" application resource with the two-digit
                // suffix, so the label follows the UI language resources.
                e.Column.Header = Application.Current.Resources["ChannelText"].ToString() + "01";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            // Same combo construction as Channel01, bound to Channel02; the four channel blocks
            // differ only in property name and header suffix.
            if (e.PropertyName == "Channel02")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSrcValueVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Channel02");
                e.Column.Header = Application.Current.Resources["ChannelText"].ToString() + "02";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            if (e.PropertyName == "Channel03")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSrcValueVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Channel03");
                e.Column.Header = Application.Current.Resources["ChannelText"].ToString() + "03";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            if (e.PropertyName == "Channel04")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSrcValueVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Channel04");
                e.Column.Header = Application.Current.Resources["ChannelText"].ToString() + "04";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }


            // Frequency stores the code from cbCanFreqAcquiVals, so 4 in the model shows as "10
            // Hz".
            if (e.PropertyName == "Frequency")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();

                e.Column = comboBoxColumn;

                // The same dictionary instance is shared with the requests grid's Freq column.
                comboBoxColumn.ItemsSource = cbCanFreqAcquiVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Frequency");
                e.Column.Header = "Freq";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }
            // DataOrder uses the plain alignment labels, unlike the window-level combo box, which
            // shows them crossed.
            if (e.PropertyName == "DataOrder")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();

                e.Column = comboBoxColumn;

                // Keys are eOrder values cast to ushort, shown under their own enum names.
                comboBoxColumn.ItemsSource = cbAlignmentVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("DataOrder");
                e.Column.Header = "Data Order";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }


            // DestN is shown only when a TCP device exists at index N-1 and takes that device's
            // name as its header; with 3 devices, Dest1..Dest3 are named and Dest4..Dest14 are
            // hidden.
            if (e.PropertyName == "Dest1")
            {
                // The threshold is N-1 for DestN, which keeps the index read in the else branch
                // inside the device list.
                if (nbTCPDevices <= 0)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Device names are read at generation time, so renaming a device later does
                    // not update the header until the grid regenerates its columns.
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[0].Name;
                }
            }
            // Dest2 through Dest14 repeat the Dest1 pattern, each with its threshold and device
            // index raised by one.
            if (e.PropertyName == "Dest2")
            {
                if (nbTCPDevices <= 1)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[1].Name;
                }
            }
            if (e.PropertyName == "Dest3")
            {
                if (nbTCPDevices <= 2)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[2].Name;
                }
            }
            if (e.PropertyName == "Dest4")
            {
                if (nbTCPDevices <= 3)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[3].Name;
                }
            }
            if (e.PropertyName == "Dest5")
            {
                if (nbTCPDevices <= 4)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[4].Name;
                }
            }
            if (e.PropertyName == "Dest6")
            {
                if (nbTCPDevices <= 5)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[5].Name;
                }
            }
            if (e.PropertyName == "Dest7")
            {
                if (nbTCPDevices <= 6)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[6].Name;
                }
            }
            if (e.PropertyName == "Dest8")
            {
                if (nbTCPDevices <= 7)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[7].Name;
                }
            }
            if (e.PropertyName == "Dest9")
            {
                if (nbTCPDevices <= 8)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[8].Name;
                }
            }
            if (e.PropertyName == "Dest10")
            {
                if (nbTCPDevices <= 9)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[9].Name;
                }
            }
            if (e.PropertyName == "Dest11")
            {
                if (nbTCPDevices <= 10)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[10].Name;
                }
            }
            if (e.PropertyName == "Dest12")
            {
                if (nbTCPDevices <= 11)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[11].Name;
                }
            }
            if (e.PropertyName == "Dest13")
            {
                if (nbTCPDevices <= 12)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[12].Name;
                }
            }
            if (e.PropertyName == "Dest14")
            {
                if (nbTCPDevices <= 13)
                {
                    e.Column.Visibility = Visibility.Hidden;
                }
                else
                {
                    e.Column.Header = _document.Config.HardwareConfiguration.HardConfig.ListeTcpDevice[13].Name;
                }
            }


        }

        /// <summary>
        /// Shapes request columns: hides IntegerID, widens the B0..B7 byte columns and turns Freq,
        /// Length and DataAck into tinted combo columns.
        /// </summary>
        private void DgRequests_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {

            // Every column starts at a 30-pixel minimum, and the cases below raise it where
            // needed.
            e.Column.MinWidth = 30;
            if (e.PropertyName == "IntegerID")
            {
                e.Column.Visibility = Visibility.Hidden;
                e.Column.MinWidth = 80;
                e.Cancel = true;
            }
            // The eight data-byte columns get 40 pixels, enough for the two hex digits that
            // CellEditEnding allows.
            if (e.PropertyName == "B0" || e.PropertyName == "B1" || e.PropertyName == "B2" || e.PropertyName == "B3" || e.PropertyName == "B4" || e.PropertyName == "B5" || e.PropertyName == "B6" || e.PropertyName == "B7")
            {
                e.Column.MinWidth = 40;
            }
            // The request Freq column stores the same frequency codes as the TX-frame Frequency
            // column.
            if (e.PropertyName == "Freq")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();

                e.Column = comboBoxColumn;

                // The cell style below tints the whole cell, and Stretch lets the combo fill its
                // width.
                comboBoxColumn.ItemsSource = cbCanFreqAcquiVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Freq");
                e.Column.Header = "Freq";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                // A new Style is built for each column, so tinting one column does not affect the
                // others.
                e.Column.CellStyle.Setters.Add(new Setter(BackgroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                e.Column.MinWidth = 50;
            }
            // Length stores the byte count itself, 0 to 8, since cbLengthVals keys equal their
            // labels.
            if (e.PropertyName == "Length")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;

                comboBoxColumn.ItemsSource = cbLengthVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Length");
                e.Column.Header = "Length";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(BackgroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                e.Column.MinWidth = 30;
            }
            // DataAck picks a data-table entry by its ListeData position, through the uint-keyed
            // cbDataAck.
            if (e.PropertyName == "DataAck")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();

                e.Column = comboBoxColumn;

                // A green tint sets this column apart from the coral Freq and Length columns.
                comboBoxColumn.ItemsSource = cbDataAck;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("DataAck");
                e.Column.Header = "DataAck";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(BackgroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGreen)));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                e.Column.MinWidth = 30;
            }

        }

        /// <summary>
        /// RX frames keep default generated columns, each at least 80 pixels wide, except
        /// IntegerID, which is never added.
        /// </summary>
        private void DgRxFrames_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.MinWidth = 80;
            if (e.PropertyName == "IntegerID")
            {
                e.Column.Visibility = Visibility.Hidden;
                e.Cancel = true;
            }

        }

        /// <summary>
        /// Runs when the window closes: it blocks closing on duplicate TX IDs, commits pending
        /// edits in every grid, drops TX frames with an empty ID and writes the CAN configuration
        /// to disk.
        /// </summary>
        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Groups TX frames by ID and keeps the IDs that occur more than once; the query runs
            // again at each enumeration below.
            var duplicateKeys = _document.Config.CanConfiguration.CanConfig.ListeTxFrames
            .GroupBy(i => i.ID)
            .Where(g => g.Count() > 1)
            .Select(g => g.Key);


            // Only the first duplicate ID is reported; setting e.Cancel keeps the window open
            // while the dialog shows.
            if (duplicateKeys.Count() > 0)
            {
                AfficherMessageDonnéeDupliquée(duplicateKeys.First().ToString());
                // The cancel is set synchronously, before the async dialog has finished, so
                // closing stops even though the message is still up.
                e.Cancel = true;
            }

            // Clearing the selection and committing the row pushes any half-edited request into
            // the model before saving.
            DgRequests.SelectedCells.Clear();
            DgRequests.CommitEdit(DataGridEditingUnit.Row, true);

            DgRxFrames.SelectedCells.Clear();
            DgRxFrames.CommitEdit(DataGridEditingUnit.Row, true);

            DgTXFrames.SelectedCells.Clear();
            try
            {
                // Walks backwards so that RemoveAt does not shift the frames not yet checked; with
                // IDs ["10", "", "30", ""], positions 3 and 1 are removed, leaving ["10", "30"].
                for (int i = _document.Config.CanConfiguration.CanConfig.ListeTxFrames.Count - 1; i >= 0; i--)
                {
                    // Only an exact empty string counts as blank here; a null ID makes Equals
                    // throw, the empty catch swallows it and the loop stops at that frame.
                    if (_document.Config.CanConfiguration.CanConfig.ListeTxFrames[i].ID.Equals(""))
                    {
                        _document.Config.CanConfiguration.CanConfig.ListeTxFrames.RemoveAt(i);
                    }
                }
            }
            catch (Exception)
            {
            }
            // The TX-frame row commit runs after the blank frames are gone.
            DgTXFrames.CommitEdit(DataGridEditingUnit.Row, true);

            DgTXTable.SelectedCells.Clear();
            DgTXTable.CommitEdit(DataGridEditingUnit.Row, true);

            // The file path is PATH_CONFIGS, then the config name as a folder, then the same name
            // with ".xml"; for a config named Cfg1 that is ...Cfg1\Cfg1.xml. The encrypted flag is
            // passed to the serializer.
            _document.Config.CanConfiguration.SerializeCanConfiguration(GalvozaPath.PATH_CONFIGS + _document.Config._configName + "\\" + _document.Config._configName + ".xml", _document.Situation.iscrypted);
        }

        /// <summary>
        /// Moving to a new cell starts editing it at once, so one click or arrow move opens the
        /// editor.
        /// </summary>
        private void DgRxFrames_CurrentCellChanged(object sender, EventArgs e)
        {
            DgRxFrames.BeginEdit();
        }

        /// <summary>
        /// Besides opening the new cell for edit, this keeps the IDTx choices in step with TX frame
        /// IDs as they are typed.
        /// </summary>
        private void DgTXFrames_CurrentCellChanged(object sender, EventArgs e)
        {
            // Any pending TX-table row edit is committed first, so it is stored before cbIdTx is
            // rebuilt under it.
            DgTXTable.CommitEdit(DataGridEditingUnit.Row, true);
            DgTXFrames.BeginEdit();
            // The same cbIdTx instance is cleared and refilled in place, keeping it as the one
            // bound to the IDTx column.
            ListeIDTx.Clear();
            cbIdTx.Clear();
            ListeIDTx = _document.Config.CanConfiguration.CanConfig.ListeTxFrames.Select(x => x.ID).ToList();

            // First-position keys again: IDs ["A", "B", "A"] give {0: "A", 1: "B"}.
            foreach (var item in ListeIDTx.Distinct())
            {
                cbIdTx.Add((ushort)ListeIDTx.IndexOf(item), item);
            }
        
        }

        /// <summary>
        /// Same immediate-edit behaviour for the requests grid.
        /// </summary>
        private void DgRequests_CurrentCellChanged(object sender, EventArgs e)
        {
            DgRequests.BeginEdit();
        }


        /// <summary>
        /// allow only hexdec to be written
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgRequests_KeyDown(object sender, KeyEventArgs e)
        {

            // Every column except the one headed "ID" takes hex-only keys. Header text must match
            // exactly, so renaming a header changes which column is filtered. Without a current
            // cell no key is filtered.
            if(DgRequests.CurrentCell.Column != null && !(DgRequests.CurrentCell.Column.Header.ToString().Equals("ID")))
            {
                // CapsLock is read through Windows Forms, since WPF's Keyboard gives no lock-state
                // helper in this form; the four branches cover CapsLock on or off with Shift held
                // or not.
                if (System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
                {
                    // CapsLock on with Shift held: only numpad digits and A-F get through, and
                    // top-row digit keys are blocked.
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        // Setting e.Handled stops the key before the cell's editor sees it.
                        if (Key.NumPad0 != e.Key
                            && Key.NumPad1 != e.Key
                            && Key.NumPad2 != e.Key
                            && Key.NumPad3 != e.Key
                            && Key.NumPad4 != e.Key
                            && Key.NumPad5 != e.Key
                            && Key.NumPad6 != e.Key
                            && Key.NumPad7 != e.Key
                            && Key.NumPad8 != e.Key
                            && Key.NumPad9 != e.Key
                            && Key.A != e.Key
                            && Key.B != e.Key
                            && Key.C != e.Key
                            && Key.D != e.Key
                            && Key.E != e.Key
                            && Key.F != e.Key)
                        {
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        // CapsLock on without Shift: numpad and top-row digits, A-F and the Shift
                        // keys themselves are allowed.
                        if (Key.NumPad0 != e.Key
                           && Key.NumPad1 != e.Key
                           && Key.NumPad2 != e.Key
                           && Key.NumPad3 != e.Key
                           && Key.NumPad4 != e.Key
                           && Key.NumPad5 != e.Key
                           && Key.NumPad6 != e.Key
                           && Key.NumPad7 != e.Key
                           && Key.NumPad8 != e.Key
                           && Key.NumPad9 != e.Key
                           && Key.D0 != e.Key
                           && Key.D1 != e.Key
                           && Key.D2 != e.Key
                           && Key.D3 != e.Key
                           && Key.D4 != e.Key
                           && Key.D5 != e.Key
                           && Key.D6 != e.Key
                           && Key.D7 != e.Key
                           && Key.D8 != e.Key
                           && Key.D9 != e.Key
                           && Key.A != e.Key
                           && Key.B != e.Key
                           && Key.C != e.Key
                           && Key.D != e.Key
                           && Key.E != e.Key
                           && Key.F != e.Key
                           && Key.LeftShift != e.Key
                           && Key.RightShift != e.Key)
                          
                        {
                            e.Handled = true;
                        }
                    }
                }     //for CAPS are unlock
                else
                {
                    // CapsLock off with Shift held: numpad and top-row digits, A-F and both Shift
                    // keys are allowed.
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        // The Shift keys are listed so that pressing Shift alone is not swallowed.
                        if (Key.NumPad0 != e.Key
                            && Key.NumPad1 != e.Key
                            && Key.NumPad2 != e.Key
                            && Key.NumPad3 != e.Key
                            && Key.NumPad4 != e.Key
                            && Key.NumPad5 != e.Key
                            && Key.NumPad6 != e.Key
                            && Key.NumPad7 != e.Key
                            && Key.NumPad8 != e.Key
                            && Key.NumPad9 != e.Key
                            && Key.D0 != e.Key
                           && Key.D1 != e.Key
                           && Key.D2 != e.Key
                           && Key.D3 != e.Key
                           && Key.D4 != e.Key
                           && Key.D5 != e.Key
                           && Key.D6 != e.Key
                           && Key.D7 != e.Key
                           && Key.D8 != e.Key
                           && Key.D9 != e.Key
                           && Key.A != e.Key
                           && Key.B != e.Key
                           && Key.C != e.Key
                           && Key.D != e.Key
                           && Key.E != e.Key
                           && Key.F != e.Key
                            
                            && Key.LeftShift != e.Key
                            && Key.RightShift != e.Key)
                        {
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        // CapsLock off without Shift: only numpad digits and A-F are allowed, and
                        // top-row digits are blocked.
                        if (Key.NumPad0 != e.Key
                            && Key.NumPad1 != e.Key
                            && Key.NumPad2 != e.Key
                            && Key.NumPad3 != e.Key
                            && Key.NumPad4 != e.Key
                            && Key.NumPad5 != e.Key
                            && Key.NumPad6 != e.Key
                            && Key.NumPad7 != e.Key
                            && Key.NumPad8 != e.Key
                            && Key.NumPad9 != e.Key
                            && Key.A != e.Key
                            && Key.B != e.Key
                            && Key.C != e.Key
                            && Key.D != e.Key
                            && Key.E != e.Key
                            && Key.F != e.Key)
                        {
                            e.Handled = true;
                        }
                    }

                }
            }
           
        }


        /// <summary>
        /// Checks the max length
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgRequests_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Any exception, including a non-TextBox editor, is swallowed and the edit ends
            // unchanged.
            try
            {
                // Headers are matched by their exact text; every other column, meaning the data
                // bytes, is held to two characters.
                if (!(e.Column.Header.ToString().Equals("ID") ||
                    e.Column.Header.ToString().Equals("Freq") ||
                    e.Column.Header.ToString().Equals("isExtended") ||
                    e.Column.Header.ToString().Equals("Length")
                    ))


                {
                    // As casts to null when the editor is not a TextBox, and the Length read then
                    // throws into the catch.
                    TextBox tb = e.EditingElement as TextBox;
                    // For example, "1A3" triggers the message and becomes "1A".
                    if (tb.Text.Length > 2)
                    {
                        System.Windows.MessageBox.Show("the maximum length is 2");
                        // Changing the editor's text before the edit commits means the truncated
                        // value is what reaches the model.
                        tb.Text = tb.Text.Substring(0, 2);
                        
                    }
                }
            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Opens the CAN-configuration help page in the current language; any failure is logged
        /// instead of shown.
        /// </summary>
        private void HelpMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string applicationDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string contentFilePath = "";
                // Only "US" selects the English page; every other language value falls back to the
                // French one.
                if (GalvozaPath.LangueSelected.Equals("US"))
                {
                    contentFilePath = Path.Combine(applicationDirectory, "documentation\\doc_en\\can_configuration_en.html");
                }
                else
                {
                    contentFilePath = Path.Combine(applicationDirectory, "documentation\\doc_fr\\can_configuration_fr.html");
                }

                // The whole HTML file is read into a string, and that string, not the path, is
                // handed to the help window.
                using (StreamReader sr = new StreamReader(contentFilePath, false))
                {
                    ContextualHelpWindow cw = new ContextualHelpWindow(sr.ReadToEnd());
                    cw.Show();
                }

            }
            catch (Exception Ex)
            {
                // Logs the base directory next to the message, since a missing documentation
                // folder under it is one way this step fails, then flushes so the entry is written
                // immediately.
                GalvozaLogger.Log("applicationDirectory : " + AppDomain.CurrentDomain.BaseDirectory);
                GalvozaLogger.Log("[MainWindow].HelpMenu_Click() : " + Ex.Message);
                GalvozaLogger.Flush();
            }
        }

        /// <summary>
        /// Numbers TX-table rows from 0; no cap is enforced here, unlike the other grids.
        /// </summary>
        private void DgTXTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = e.Row.GetIndex().ToString();
        }

        /// <summary>
        /// TX-table cells also enter edit mode as soon as they become current.
        /// </summary>
        private void DgTXTable_CurrentCellChanged(object sender, EventArgs e)
        {
            DgTXTable.BeginEdit();
        }

        private void DgTXTable_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// Shapes TX-table columns: Data, Source, IDTx, Pos, Size, Shift, Shift_Dir and
        /// MaskOperator become combo columns, and the rest stay as generated with a 60-pixel
        /// minimum.
        /// </summary>
        private void DgTXTable_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Either list being null returns before any change, leaving the default columns.
            if (_document.Config.ListeDataTable.ListeDataTable == null)
            {
                return;
            }
            // The TX table's own list is checked too, since the grid is bound to it.
            if (_document.Config.CanConfiguration.CanConfig.ListeTxTable == null)
            {
                return;
            }
            e.Column.MinWidth = 60;

            var ListeDataTableTemp = _document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();

            if (ListeDataTableTemp.Find(x => x == "OFF") == null)
            {
                ListeDataTableTemp.Add("OFF");

            }

           

            // Data stores a ListeDataTXTable position, where 0 is "VALUE" when it was inserted.
            if (e.PropertyName == "Data")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();

                e.Column = comboBoxColumn;

                comboBoxColumn.ItemsSource = cbSrcValueValsTXTable;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Data");
                e.Column.Header = "Data";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            // Source stores an eCan_TableTxSource value: Actual, Min or Max.
            if (e.PropertyName == "Source")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSource;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                e.Column.Header = "Source";
                comboBoxColumn.SelectedValueBinding = new Binding("Source");
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            // IDTx stores a TX frame position, so its labels come from cbIdTx and track that
            // dictionary as it is rebuilt.
            if (e.PropertyName == "IDTx")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                // The column keeps this dictionary instance, which is why it is always cleared and
                // refilled in place rather than replaced.
                comboBoxColumn.ItemsSource = cbIdTx;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                e.Column.Header = "IDtx";
                comboBoxColumn.SelectedValueBinding = new Binding("IDTx");
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            // Pos stores the byte position enum, shown as 0..7.
            if (e.PropertyName == "Pos")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbCanPosVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                e.Column.Header = "Pos";
                comboBoxColumn.SelectedValueBinding = new Binding("Pos");
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            // Size stores an eCan_Tx_Size value; labels give the byte count, with "4f" for float.
            if (e.PropertyName == "Size")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                // A key with no entry in the dictionary leaves the cell showing nothing.
                comboBoxColumn.ItemsSource = cbCanSizeVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                e.Column.Header = "Size";
                comboBoxColumn.SelectedValueBinding = new Binding("Size");
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            // Shift stores one of the 32 eCan_Tx_Shift values, shown as 0..31.
            if (e.PropertyName == "Shift")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbShiftVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                e.Column.Header = "Shift";
                comboBoxColumn.SelectedValueBinding = new Binding("Shift");
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            // Shift direction stores an eCan_Tx_Shift_Dir value.
            if (e.PropertyName == "Shift_Dir")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbShift_DirVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                // The header text uses a doubled underscore.
                e.Column.Header = "Shift__Dir";
                comboBoxColumn.SelectedValueBinding = new Binding("Shift_Dir");
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }

            // MaskOperator stores the AND/OR enum value; the separate Mask column stays a text
            // column, and that is the one DgTXTable_KeyDown filters.
            if (e.PropertyName == "MaskOperator")
            {

                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbMaskOperator;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                e.Column.Header = "Mask__Op";
                comboBoxColumn.SelectedValueBinding = new Binding("MaskOperator");
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center));
            }




        }

        /// <summary>
        /// Shows a MahApps message naming the duplicated TX ID; it is async void, so the caller
        /// carries on without waiting, and any failure is swallowed.
        /// </summary>
        private async void AfficherMessageDonnéeDupliquée(string dataParam)
        {
            try
            {
                // A single affirmative button labelled "Ok"; the dialog only informs.
                var mySettings = new MetroDialogSettings()
                {

                    AffirmativeButtonText = "Ok",

                };

                // The text is the "DuplicateDataText" resource followed by the ID in double
                // quotes, for example the resource text then "100" with quotes around it.
                var result = await this.ShowMessageAsync(Application.Current.Resources["DuplicateDataText"].ToString() + "\"" + dataParam + "\""
                    , "", MessageDialogStyle.Affirmative, mySettings);

                if (result == MessageDialogResult.Affirmative)
                    return;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Filters keys in the TX table's Mask column to hex input, with the same four CapsLock and
        /// Shift cases as the requests grid.
        /// </summary>
        private void DgTXTable_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only the column whose header is exactly "Mask" is filtered; with no current
                // column the header read throws and the catch lets the key through.
                if (DgTXTable.CurrentCell.Column.Header.ToString().Equals("Mask"))
                {
                    // CapsLock on: with Shift held only numpad digits and A-F pass; without Shift,
                    // top-row digits and the Shift keys pass as well.
                    if (System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
                    {
                        // Top-row digit keys are left out of this set, so they are blocked while
                        // Shift is held.
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            if (Key.NumPad0 != e.Key
                                && Key.NumPad1 != e.Key
                                && Key.NumPad2 != e.Key
                                && Key.NumPad3 != e.Key
                                && Key.NumPad4 != e.Key
                                && Key.NumPad5 != e.Key
                                && Key.NumPad6 != e.Key
                                && Key.NumPad7 != e.Key
                                && Key.NumPad8 != e.Key
                                && Key.NumPad9 != e.Key
                                && Key.A != e.Key
                                && Key.B != e.Key
                                && Key.C != e.Key
                                && Key.D != e.Key
                                && Key.E != e.Key
                                && Key.F != e.Key)
                            {
                                e.Handled = true;
                            }
                        }
                        else
                        {
                            // Shift keys are allowed here so that pressing Shift alone is not
                            // blocked.
                            if (Key.NumPad0 != e.Key
                               && Key.NumPad1 != e.Key
                               && Key.NumPad2 != e.Key
                               && Key.NumPad3 != e.Key
                               && Key.NumPad4 != e.Key
                               && Key.NumPad5 != e.Key
                               && Key.NumPad6 != e.Key
                               && Key.NumPad7 != e.Key
                               && Key.NumPad8 != e.Key
                               && Key.NumPad9 != e.Key
                               && Key.D0 != e.Key
                               && Key.D1 != e.Key
                               && Key.D2 != e.Key
                               && Key.D3 != e.Key
                               && Key.D4 != e.Key
                               && Key.D5 != e.Key
                               && Key.D6 != e.Key
                               && Key.D7 != e.Key
                               && Key.D8 != e.Key
                               && Key.D9 != e.Key
                               && Key.A != e.Key
                               && Key.B != e.Key
                               && Key.C != e.Key
                               && Key.D != e.Key
                               && Key.E != e.Key
                               && Key.F != e.Key
                               && Key.LeftShift != e.Key
                               && Key.RightShift != e.Key)

                            {
                                e.Handled = true;
                            }
                        }
                    }     //for CAPS are unlock
                    else
                    {
                        // CapsLock off with Shift held: numpad and top-row digits, A-F and the
                        // Shift keys pass.
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            if (Key.NumPad0 != e.Key
                                && Key.NumPad1 != e.Key
                                && Key.NumPad2 != e.Key
                                && Key.NumPad3 != e.Key
                                && Key.NumPad4 != e.Key
                                && Key.NumPad5 != e.Key
                                && Key.NumPad6 != e.Key
                                && Key.NumPad7 != e.Key
                                && Key.NumPad8 != e.Key
                                && Key.NumPad9 != e.Key
                                && Key.D0 != e.Key
                               && Key.D1 != e.Key
                               && Key.D2 != e.Key
                               && Key.D3 != e.Key
                               && Key.D4 != e.Key
                               && Key.D5 != e.Key
                               && Key.D6 != e.Key
                               && Key.D7 != e.Key
                               && Key.D8 != e.Key
                               && Key.D9 != e.Key
                               && Key.A != e.Key
                               && Key.B != e.Key
                               && Key.C != e.Key
                               && Key.D != e.Key
                               && Key.E != e.Key
                               && Key.F != e.Key

                                && Key.LeftShift != e.Key
                                && Key.RightShift != e.Key)
                            {
                                e.Handled = true;
                            }
                        }
                        else
                        {
                            // CapsLock off without Shift: only numpad digits and A-F pass.
                            if (Key.NumPad0 != e.Key
                                && Key.NumPad1 != e.Key
                                && Key.NumPad2 != e.Key
                                && Key.NumPad3 != e.Key
                                && Key.NumPad4 != e.Key
                                && Key.NumPad5 != e.Key
                                && Key.NumPad6 != e.Key
                                && Key.NumPad7 != e.Key
                                && Key.NumPad8 != e.Key
                                && Key.NumPad9 != e.Key
                                && Key.A != e.Key
                                && Key.B != e.Key
                                && Key.C != e.Key
                                && Key.D != e.Key
                                && Key.E != e.Key
                                && Key.F != e.Key)
                            {
                                e.Handled = true;
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Right-clicking the TX table opens a one-item Delete menu and records the row under the
        /// pointer so that choosing Delete removes that row.
        /// </summary>
        private void DgTXTable_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A new menu and item are built on every right-click, so each item carries exactly
                // one Click handler.
                ContextMenu cm = new ContextMenu();

                MenuItem item = new MenuItem();

                item.Header = Application.Current.Resources["DeleteText"].ToString();
                cm.Items.Add(item);
                // The menu opens before the row lookup, so it appears even when the click missed
                // every row.
                cm.IsOpen = true;
                // The GetPosition delegate wraps e.GetPosition so each row can ask for the pointer
                // position relative to itself.
                rowIndex = GetCurrentRowIndex(new GetPosition(e.GetPosition), DgTXTable);

                // A miss returns before any handler is attached, so Delete on that menu does
                // nothing and SelectedTX keeps whatever it held before.
                if (rowIndex < 0)
                    return;

                // The row under the pointer is taken on each right-click, so Delete removes that row.
                SelectedTX = DgTXTable.Items[rowIndex] as GalvozaTxTable;

                // The handler reads SelectedTX when clicked, so the row chosen here is the one
                // removed.
                item.Click += SupprimerLigne;


            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Returns the index of the first generated row whose bounds contain the pointer, or -1;
        /// every item is visited until a hit, so the cost grows with the row count.
        /// </summary>
        private int GetCurrentRowIndex(GetPosition pos, DataGrid dgParam)
        {
            int curIndex = -1;
            // Rows are tested in order and the first whose bounds contain the pointer wins; rows
            // without a container are skipped; -1 means no row.
            for (int i = 0; i < dgParam.Items.Count; i++)
            {
                DataGridRow itm = GetRowItem(i, dgParam);
                if (itm != null && GetMouseTargetRow(itm, pos))
                {
                    curIndex = i;
                    break;
                }
            }
            return curIndex;
        }

        /// <summary>
        /// Gives the row container for an item index, or null when the generator has not finished
        /// or the row has no container, for example when it is virtualized off screen.
        /// </summary>
        private DataGridRow GetRowItem(int index, DataGrid dgParam)
        {
            // Until the status reaches ContainersGenerated, no lookup is attempted.
            if (dgParam.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;
            // The as cast yields null for anything that is not a DataGridRow.
            return dgParam.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
        }

        /// <summary>
        /// Hit-tests one row: the bounds and the pointer point are both taken in the row's own
        /// coordinates, so they compare directly.
        /// </summary>
        private bool GetMouseTargetRow(System.Windows.Media.Visual theTarget, GetPosition position)
        {
            // Descendant bounds cover everything drawn inside the row, cells included.
            Rect rect = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(theTarget);
            // The delegate gives the pointer position relative to the row passed in.
            System.Windows.Point point = position((IInputElement)theTarget);
            return rect.Contains(point);
        }

        /// <summary>
        /// Removes the right-clicked TX-table row from the model list; the bound grid drops it as
        /// well, and the capture is cleared so a second click does nothing.
        /// </summary>
        private void SupprimerLigne(object sender, RoutedEventArgs e)
        {
            if (SelectedTX == null)
                return;

            // Contains guards against a row already removed by another path; Remove takes the
            // first matching entry.
            if (_document.Config.CanConfiguration.CanConfig.ListeTxTable.Contains(SelectedTX))
            {
                _document.Config.CanConfiguration.CanConfig.ListeTxTable.Remove(SelectedTX);

            }

            // Reset in every case, so a stale row cannot be deleted by a later menu.
            SelectedTX = null;
        }

        /// <summary>
        /// Right-clicking a TX frame opens the same one-item Delete menu, targeted at that frame.
        /// </summary>
        private void DgTXFrames_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ContextMenu cm = new ContextMenu();

                MenuItem item = new MenuItem();

                item.Header = Application.Current.Resources["DeleteText"].ToString();
                cm.Items.Add(item);
                cm.IsOpen = true;
                // Shares rowIndex with the TX-table handler; each right-click overwrites it.
                rowIndex = GetCurrentRowIndex(new GetPosition(e.GetPosition), DgTXFrames);

                if (rowIndex < 0)
                    return;

                // Same rule as the TX table: the frame under the pointer is taken on each right-click.
                SelectedTXFrame = DgTXFrames.Items[rowIndex] as GalvozaTxFrame;

                // The new item's handler removes SelectedTXFrame, the frame captured just above.
                item.Click += SupprimerLigneTXFrame;


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the right-clicked TX frame, keeps TX-table IDTx positions aligned with the
        /// shorter frame list and rebuilds the IDTx choices.
        /// </summary>
        private void SupprimerLigneTXFrame(object sender, RoutedEventArgs e)
        {
            if (SelectedTXFrame == null)
                return;

            // A frame no longer in the list skips removal and renumbering, but the choices are
            // still rebuilt below.
            if (_document.Config.CanConfiguration.CanConfig.ListeTxFrames.Contains(SelectedTXFrame))
            {
                // The index is taken before Remove, because afterwards the frame is gone and
                // IndexOf would return -1.
                int removedIndex = _document.Config.CanConfiguration.CanConfig.ListeTxFrames.IndexOf(SelectedTXFrame);
                _document.Config.CanConfiguration.CanConfig.ListeTxFrames.Remove(SelectedTXFrame);

                // IDTx is a frame position, so table rows pointing past the removed frame move
                // down one and keep their frame.
                foreach (GalvozaTxTable t in _document.Config.CanConfiguration.CanConfig.ListeTxTable)
                {
                    // With frames [A, B, C] and B removed at index 1, a row holding 2 (C) becomes
                    // 1, a row holding 0 stays 0, and a row holding 1 keeps 1, which now names C.
                    if (t.IDTx > removedIndex)
                        t.IDTx--;
                }
            }

            // After a frame is removed the IDTx keys are rebuilt from the new positions.
            ListeIDTx.Clear();
            cbIdTx.Clear();

            // Keys come from the new positions: after B is removed from [A, B, C], the result is
            // {0: A, 1: C}.
            ListeIDTx = _document.Config.CanConfiguration.CanConfig.ListeTxFrames.Select(x => x.ID).ToList();

            foreach (var item in ListeIDTx.Distinct())
            {
                // Duplicate IDs again keep only their first position as a key.
                cbIdTx.Add((ushort)ListeIDTx.IndexOf(item), item);
            }

            // Cleared so a later Delete from a stale menu finds nothing to remove.
            SelectedTXFrame = null;
        }
    }
}
