/*
 * Edits the LED configuration held by the main window's document, in one of two modes chosen by
 * the constructor. The one-argument constructor binds three grids directly to the document's LED,
 * button and activation lists. It also builds key/name dictionaries for the LED grid's combo
 * columns, where each key is a name's position in a list that starts with OFF. The two-argument
 * constructor hides the LED grid and fills detail controls for one LED, and btnOK_Click writes
 * them back into that same object. Right-click menus delete rows, and the activation dictionary is
 * rebuilt after edits and deletions so the Act Param combo follows the current names. On closing,
 * blank activation rows are removed, pending edits are committed and the LED table is serialized
 * to the LED config path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls.Primitives;
using DashEditor.Model;
using DashEditor.Utils;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.IO;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Logique d'interaction pour LedTableEditor.xaml
    /// </summary>
    public partial class LedTableEditor : MetroWindow
    {
        /// <summary>
        /// The owning window. Every document access casts it with as MainWindow, so a sender of
        /// another type gives null and the first access throws a NullReferenceException.
        /// </summary>
        private object _sender;

        public Dictionary<int, string> IdColors = new Dictionary<int, string>();

        public ObservableCollection<ColorItem> MarshallingColors = new ObservableCollection<ColorItem>();
        /// <summary>
        /// Liste des key/value du combo des types de led
        /// </summary>
        private Dictionary<int, string> cbTypeVals = new Dictionary<int, string>();

        /// <summary>
        /// Liste des key/value du combo des source value
        /// </summary>
        private Dictionary<ushort, string> cbSrcValueVals = new Dictionary<ushort, string>();
        /// <summary>
        /// Liste des key/value du combo des diagnostics
        /// </summary>
        private Dictionary<ushort, string> cbDiagVals = new Dictionary<ushort, string>();
        /// <summary>
        /// Liste des key/value du combo des Alert message
        /// </summary>
        private Dictionary<ushort, string> cbMsgVals = new Dictionary<ushort, string>();
        /// <summary>
        /// Liste des key/value du combo des paramétres d'activation de LED
        /// </summary>
        private Dictionary<ushort, string> cbActParam = new Dictionary<ushort, string>();
        /// <summary>
        /// table de stockage des datas
        /// </summary>
        private List<string> ListeData = new List<string>();
        /// <summary>
        /// table de stockage des diags
        /// </summary>
        private List<string> ListeDiag = new List<string>();
        /// <summary>
        /// table de stockage des messages
        /// </summary>
        private List<string> ListeMsg = new List<string>();
        /// <summary>
        /// tables de stockage des objets de parametres d'activation
        /// </summary>
        private List<string> ListeActParam = new List<string>();

        /// <summary>
        /// Number of leading LED rows that SupprimerLigne refuses to delete.
        /// </summary>
        private int maxLeds = 16;

        private int maxButtons = 10;

        /// <summary>
        /// Index of the row under the pointer at the last right-click, or -1 when it fell on no
        /// row. Both grids' right-click handlers share it.
        /// </summary>
        int rowIndex = -1;

        /// <summary>
        /// The LED opened by the detail constructor. It is the list's own object, not a copy, so
        /// btnOK_Click changes the document's entry directly.
        /// </summary>
        GalvozaLedVals led;
        /// <summary>
        /// Row taken by the last right-click on the LED grid. SupprimerLigne removes it and then
        /// clears it to null.
        /// </summary>
        GalvozaLedVals SelectedLed;
        /// <summary>
        /// Row taken by the last right-click on the activation grid. SupprimerLigneLedParam removes
        /// it and then clears it to null.
        /// </summary>
        GalvozaLedActivationParam SelectedLedActivation;
        #region ctor des classes
        /// <summary>
        /// Constructeur generique
        /// </summary>
        /// <param name="senderParam"></param>
        public LedTableEditor(object senderParam)
        {
            // Any exception in this block is swallowed. A failure leaves the window with only the
            // grids and dictionaries that were set up before it.
            try
            {
                InitializeComponent();

                // Kept for every later handler, so all of them read and change the same document
                // configuration.
                _sender = senderParam;

                // The grids bind to the document's own lists. Adds, cell edits and deletions in
                // the grids therefore change the configuration in place, with nothing to copy
                // back.
                DgLedTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedTable;

                DgButtonTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeLedTable.ListeButtonTable;

                DgLedActivationTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable;
                #region initialisation des listes pour les combobox
                // Keys 0 to 3 are the stored Type values. The Type combo column shows the names
                // that go with them, so a stored 2 appears as TRIGGER.
                cbTypeVals.Add(0, eLedType.ALERT.ToString());
                cbTypeVals.Add(1, eLedType.DIAG.ToString());
                cbTypeVals.Add(2, eLedType.TRIGGER.ToString());
                cbTypeVals.Add(3, eLedType.MSG.ToString());

                // Data names in table order. Their positions become the keys of cbSrcValueVals,
                // which the Binding Data column stores in each LED.
                ListeData = (from x in (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable
                             select x.Name).ToList();

                // Find returns null when no string matches, so OFF is inserted only if no data
                // already has that name. Inserting it at index 0 shifts every name up by one:
                // [RPM, SPEED] becomes [OFF, RPM, SPEED] with keys 0, 1 and 2. If a data is
                // already named OFF, nothing is inserted and the keys start at the first name.
                if (ListeData.Find(x => x == "OFF") == null)
                {
                    ListeData.Insert(0, "OFF");
                }

                // IndexOf returns the first match, so a name that appears twice maps to the same
                // key and only its first copy is added. Empty names are skipped, which leaves a
                // gap in the keys.
                foreach (string data in ListeData)
                {
                    if (data != "")
                    {
                        cbSrcValueVals.TryAdd((ushort)(ListeData.IndexOf(data)), data);
                    }
                }

                // Diagnostic names get the same position-keyed build, feeding cbDiagVals and the
                // Binding Diag column.
                ListeDiag = (from x in (_sender as MainWindow)._document.Config.ListeDiagTable.ListeDiagTable
                             select x.Name).ToList();

                if (ListeDiag.Find(x => x == "OFF") == null)
                {
                    ListeDiag.Insert(0, "OFF");
                }

                foreach (string diag in ListeDiag)
                {
                    if (diag != "")
                    {
                        cbDiagVals.TryAdd((ushort)(ListeDiag.IndexOf(diag)), diag);
                    }
                }

                // If reading the alert message table throws, this catch keeps any message entries
                // already added and the constructor carries on with the activation names.
                try
                {
                    ListeMsg = (from x in (_sender as MainWindow)._document.Config.ListeAlertMsgTable.ListeAlertMsgTable
                                select x.Name).ToList();

                    if (ListeMsg.Find(x => x == "OFF") == null)
                    {
                        ListeMsg.Insert(0, "OFF");
                    }

                    foreach (string msg in ListeMsg)
                    {
                        if (msg != "")
                        {
                            cbMsgVals.TryAdd((ushort)(ListeMsg.IndexOf(msg)), msg);
                        }
                    }
                }
                catch (Exception)
                {

                }

                // Activation names come from the same list the third grid edits.
                // DgLedActivationTable_CurrentCellChanged and SupprimerLigneLedParam rebuild
                // ListeActParam and cbActParam the same way.
                ListeActParam = (from x in (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable
                                 select x.Name).ToList();

                if (ListeActParam.Find(x => x == "OFF") == null)
                {
                    ListeActParam.Insert(0, "OFF");
                }

                foreach (string actParam in ListeActParam)
                {
                    if (actParam != "")
                    {
                        // With names [Blink, '', Fast], the list becomes [OFF, Blink, '', Fast]
                        // and cbActParam holds 0 OFF, 1 Blink and 3 Fast.
                        cbActParam.TryAdd((ushort)(ListeActParam.IndexOf(actParam)), actParam);
                    }
                }
                #endregion

                // All three grids are shown in this mode. The detail constructor hides the LED
                // grid instead.
                DgLedTable.Visibility = Visibility.Visible;

                DgButtonTable.Visibility = Visibility.Visible;

                DgLedActivationTable.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Constructeur lié au doubleclic sur une icone de LED.
        /// </summary>
        /// <param name="senderParam"></param>
        /// <param name="ledNumberParam"></param>
        public LedTableEditor(object senderParam, int ledNumberParam)
        {

            // If no LED has the requested ID, First throws an InvalidOperationException. The catch
            // below then leaves led null and the detail controls unfilled.
            try
            {
                InitializeComponent();

                _sender = senderParam;
                
                led = (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedTable.First(x => x.ID == ledNumberParam);

                #region initialisation du ComboType
                // The same four types as the grid's Type column, keys 0..3.
                Dictionary<int, string> ledTypes = new Dictionary<int, string>();
                ledTypes.Add(0, eLedType.ALERT.ToString());
                ledTypes.Add(1, eLedType.DIAG.ToString());
                ledTypes.Add(2, eLedType.TRIGGER.ToString());
                ledTypes.Add(3, eLedType.MSG.ToString());

                // The combo's items are KeyValuePair entries, so it shows Value while
                // SelectedValue and SelectedValuePath refer to Key.
                cbTypeLedDetail.ItemsSource = ledTypes;
                cbTypeLedDetail.DisplayMemberPath = "Value";
                cbTypeLedDetail.SelectedValuePath = "Key";
                // SelectedIndex is used as the key because keys 0..3 match the item positions.
                cbTypeLedDetail.SelectedIndex = led.Type;
                #endregion

                #region initialisation du combobox de BindingData
                // This local shadows the field of the same name, so in detail mode the field
                // dictionary stays empty. Only the detail combo uses these entries.
                Dictionary<ushort, string> cbSrcValueVals = new Dictionary<ushort, string>();
                ListeData = (from x in (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable
                             select x.Name).ToList();

                if (ListeData.Find(x => x == "OFF") == null)
                {
                    ListeData.Insert(0, "OFF");
                }

                foreach (string data in ListeData)
                {
                    if (data != "")
                    {
                        cbSrcValueVals.TryAdd((ushort)(ListeData.IndexOf(data)), data);
                    }
                }

                cbBindingDataLedDetail.ItemsSource = cbSrcValueVals;
                cbBindingDataLedDetail.DisplayMemberPath = "Value";
                cbBindingDataLedDetail.SelectedValuePath = "Key";
                // Selecting by key, so an empty name skipped before the stored position does not
                // shift the displayed item.
                cbBindingDataLedDetail.SelectedValue = led.BindingData;
                #endregion  

                #region initialisation du combobox de BindingDiag
                ListeDiag = (from x in (_sender as MainWindow)._document.Config.ListeDiagTable.ListeDiagTable
                             select x.Name).ToList();

                if (ListeDiag.Find(x => x == "OFF") == null)
                {
                    ListeDiag.Insert(0, "OFF");
                }
                foreach (string diag in ListeDiag)
                {
                    if (diag != "")
                    {
                        // cbDiagVals is the field, not a local, and this constructor fills it only
                        // once; a diag name that repeats keeps its first key.
                        cbDiagVals.TryAdd((ushort)(ListeDiag.IndexOf(diag)), diag);
                    }
                }
                // A BindingDiag with no entry here also leaves the combo unselected, and
                // btnOK_Click keeps the stored value.
                cbBindingDiagLedDetail.ItemsSource = cbDiagVals;
                cbBindingDiagLedDetail.DisplayMemberPath = "Value";
                cbBindingDiagLedDetail.SelectedValuePath = "Key";
                cbBindingDiagLedDetail.SelectedValue = led.BindingDiag;
                #endregion

                // tbID is filled even though it is collapsed below, because btnOK_Click parses it
                // back into led.ID. If it were left empty, the parse would fail and the ID would
                // become 0.
                tbID.Text = led.ID.ToString();
                tbTrigger1.Text = led.Trigger1.ToString();
                tbTrigger2.Text = led.Trigger2.ToString();
                // These ToString calls and the TryParse calls in btnOK_Click both use the current
                // culture. A value shown here therefore parses back to the same number when the
                // text is left unchanged.
                tbBlinkPeriod.Text = led.BlinkPeriod.ToString();
                tbBlinkTreshold.Text = led.BlinkTreshold.ToString();

                // Colors are stored as ARGB ints. On a little-endian machine GetBytes returns the
                // lowest byte first, so [3] is alpha, [2] red, [1] green and [0] blue. For
                // example, 0xFF00FF00 gives bytes 00 FF 00 FF, which is opaque green.
                byte[] tempColorT0Array = BitConverter.GetBytes(led.ColorT0);
                cpColorT0.SelectedColor = System.Windows.Media.Color.FromArgb(tempColorT0Array[3], tempColorT0Array[2], tempColorT0Array[1], tempColorT0Array[0]);

                byte[] tempColorT1Array = BitConverter.GetBytes(led.ColorT1);
                cpColorT1.SelectedColor = System.Windows.Media.Color.FromArgb(tempColorT1Array[3], tempColorT1Array[2], tempColorT1Array[1], tempColorT1Array[0]);

                byte[] tempColorT2Array = BitConverter.GetBytes(led.ColorT2);
                cpColorT2.SelectedColor = System.Windows.Media.Color.FromArgb(tempColorT2Array[3], tempColorT2Array[2], tempColorT2Array[1], tempColorT2Array[0]);

                // Detail mode hides the grid and sets the window height to 300 so only the
                // single-LED fields show. The ID stays hidden, so it is carried back unchanged.
                DgLedTable.Visibility = Visibility.Hidden;
                Height = 300;
                lblID.Visibility = Visibility.Collapsed;
                tbID.Visibility = Visibility.Collapsed;

                lblType.Visibility = Visibility.Visible;
                cbTypeLedDetail.Visibility = Visibility.Visible;

                lblBinding.Visibility = Visibility.Visible;
                cbBindingDataLedDetail.Visibility = Visibility.Visible;

                lblBindingDiag.Visibility = Visibility.Visible;
                cbBindingDiagLedDetail.Visibility = Visibility.Visible;

                lblTrigger1.Visibility = Visibility.Visible;
                tbTrigger1.Visibility = Visibility.Visible;

                lblTrigger2.Visibility = Visibility.Visible;
                tbTrigger2.Visibility = Visibility.Visible;

                lblColorT0.Visibility = Visibility.Visible;
                cpColorT0.Visibility = Visibility.Visible;

                lblColorT1.Visibility = Visibility.Visible;
                cpColorT1.Visibility = Visibility.Visible;

                lblColorT2.Visibility = Visibility.Visible;
                cpColorT2.Visibility = Visibility.Visible;

                lblBlinkPeriod.Visibility = Visibility.Visible;
                tbBlinkPeriod.Visibility = Visibility.Visible;

                lblBlinkTreshold.Visibility = Visibility.Visible;
                tbBlinkTreshold.Visibility = Visibility.Visible;

                btnOK.Visibility = Visibility.Visible;

                // The button tab is hidden so only this one LED can be edited here.
                TabButton.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {

            }
        } 
        #endregion

        #region dgLedTable
        /// <summary>
        /// Remplit le numero de la ligne pour l'affichage du DataGrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgLedTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row is numbered 1. The header is set again each
            // time a row container is loaded, for example after scrolling.
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }
        /// <summary>
        /// Sauvegarde la liste de Led dans l'editeur
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            (_sender as MainWindow)._document.Config.ListeLedTable.SerializeLedTable(GalvozaPath.PATH_CONFIGS_LEDS);
        }
        /// <summary>
        /// Listener de l'affichage du datagrid pour les LEDs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgLedTable_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The constructors put OFF at the front of ListeData. Only when it is missing here is
            // it appended, and then it goes at the end rather than the front.
            if (ListeData.Find(x => x == "OFF") == null)
            {
                ListeData.Add("OFF");
            }

            if ((e.PropertyName == "ID") || (e.PropertyName == "cbSrcValueVals"))
            {
                e.Cancel = true;
            }

            if (e.PropertyName == "Type")
            {
                DataGridComboBoxColumn colCombo = new DataGridComboBoxColumn();
                colCombo.EditingElementStyle = new Style(typeof(ComboBox));
                e.Column = colCombo;

                colCombo.ItemsSource = cbTypeVals;
                colCombo.DisplayMemberPath = "Value";
                colCombo.SelectedValuePath = "Key";

                colCombo.SelectedValueBinding = new Binding("Type");

                e.Column.Header = "Type";

                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch));
            }


            // Binding Data reads the field cbSrcValueVals. A stored value with no key in it, such
            // as the position of a skipped empty name, shows an empty cell.
            if (e.PropertyName == "BindingData")
            {
                DataGridComboBoxColumn colCombo = new DataGridComboBoxColumn();

                e.Column = colCombo;

                colCombo.ItemsSource = cbSrcValueVals;
                colCombo.DisplayMemberPath = "Value";
                colCombo.SelectedValuePath = "Key";

                colCombo.SelectedValueBinding = new Binding("BindingData");

                e.Column.Header = "Binding Data";

                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch));
            }

            if (e.PropertyName == "BindingDiag")
            {
                DataGridComboBoxColumn colCombo = new DataGridComboBoxColumn();

                e.Column = colCombo;

                colCombo.ItemsSource = cbDiagVals;
                colCombo.DisplayMemberPath = "Value";
                colCombo.SelectedValuePath = "Key";

                colCombo.SelectedValueBinding = new Binding("BindingDiag");

                e.Column.Header = "Binding Diag";

                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch));
            }

            // Binding Msg can only offer the entries that reached cbMsgVals, which stays short or
            // empty when the constructor could not read the message table.
            if (e.PropertyName == "BindingMsg")
            {
                DataGridComboBoxColumn colCombo = new DataGridComboBoxColumn();

                e.Column = colCombo;

                colCombo.ItemsSource = cbMsgVals;
                colCombo.DisplayMemberPath = "Value";
                colCombo.SelectedValuePath = "Key";

                colCombo.SelectedValueBinding = new Binding("BindingMsg");

                e.Column.Header = "Binding Msg";

                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch));
            }

            if (e.PropertyName == "ColorT0")
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerColorT0") as Style;
            }

            if (e.PropertyName == "ColorT1")
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerColorT1") as Style;
            }

            if (e.PropertyName == "ColorT2")
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerColorT2") as Style;
            }

            // The activation grid handlers clear and refill cbActParam in place, so this column
            // keeps using the same dictionary instance across those rebuilds.
            if (e.PropertyName == "ActParam")
            {
                DataGridComboBoxColumn colCombo = new DataGridComboBoxColumn();

                e.Column = colCombo;

                colCombo.ItemsSource = cbActParam;
                colCombo.DisplayMemberPath = "Value";
                colCombo.SelectedValuePath = "Key";

                colCombo.SelectedValueBinding = new Binding("ActParam");

                e.Column.Header = "Act Param";

                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch));
            }
        }
        /// <summary>
        /// Aide l'utilisateur dans l'edition de la ligne dans le DataGrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgLedTable_CurrentCellChanged(object sender, EventArgs e)
        {
            // When the current cell is cleared, CurrentCell.Column is null, reading its header
            // throws, and the catch below swallows the exception.
            try
            {
                // A cell in one of the three color columns opens a modal color window for the
                // current LED. The column header is passed so the window knows which color to set.
                // Any other cell goes straight into edit mode.
                if ((new List<string>() { "ColorT0", "ColorT1", "ColorT2" }).Contains(DgLedTable.CurrentCell.Column.Header.ToString()))
                {
                    // Committing first pushes the row's pending edits into the LED object before
                    // the color window reads it.
                    DgLedTable.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);

                    XapColor colorWin = new XapColor(null, DgLedTable.CurrentItem as GalvozaLedVals, this, DgLedTable.CurrentCell.Column.Header.ToString());

                    colorWin.ShowDialog();
                }
                else
                {
                    DgLedTable.BeginEdit();
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Recrée la liste de LED
        /// </summary>
        public void UpdateColor()
        {
            // Setting null and then the same list makes the grid drop and regenerate its rows, so
            // values changed outside the grid's own editing, such as colors set elsewhere, appear.
            // Assigning the same list alone would not count as a change.
            DgLedTable.ItemsSource = null;
            DgLedTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedTable;
        }
        /// <summary>
        /// Avant la fermeture de la fenetre d'edition de LEDs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // grp is a deferred query, so each Count and First below regroups the live activation
            // list. It yields every name held by more than one row: names [A, A, '', ''] give A
            // and ''.
            var grp = from i in (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable
                      group i by i.Name into g
                      where g.Count() > 1
                      select g.Key;
            // When no name repeats, this block is skipped and execution goes straight to the
            // cleanup and save below.
            if (grp.Count() > 0)
            {
                // When the empty name is the only one repeated, the blank rows are removed and the
                // table is saved, and the method returns. A repeated real name is always reported.
                if (grp.Count() == 1 && grp.First().Equals(""))
                {
                    (from l in (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable
                     where l.Name.Equals("")
                     select l).ToList().All(i => (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable.Remove(i));
                    // Committing and then cancelling closes any pending edit on rows that were
                    // just removed. Pending LED and button grid edits are committed before saving.
                    DgLedActivationTable.CommitEdit();
                    DgLedActivationTable.CancelEdit();
                    DgLedTable.CommitEdit(DataGridEditingUnit.Row, true);
                    DgButtonTable.CommitEdit(DataGridEditingUnit.Row, true);
                    (_sender as MainWindow)._document.Config.ListeLedTable.SerializeLedTable(GalvozaPath.PATH_CONFIGS_LEDS);
                    return;
                }
                else
                {
                    // Only the first repeated real name is reported: with [A, A, '', ''] the ''
                    // group is skipped and A is shown. The dialog is not awaited, so e.Cancel is
                    // set while it is still open. The method then goes on to the cleanup and save
                    // below.
                    AfficherMessageDonnéeDupliquée(grp.First(x => !x.Equals("")).ToString(), Application.Current.Resources["GroupLedActParamText"].ToString());
                    e.Cancel = true;
                }
            }
            (from l in (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable
             where l.Name.Equals("")
             select l).ToList().All(i => (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable.Remove(i));

            // The query above copies the blank rows with ToList before removing them, because a
            // list cannot change while it is being enumerated. All stops at the first Remove that
            // returns false. The loop below repeats the removal by index from the end, so each
            // RemoveAt leaves the indices still to visit unchanged.
            try
            {
                // Selection is cleared first so the grid holds no selected cell on a row that is
                // about to be removed.
                DgLedActivationTable.SelectedCells.Clear();

                for (int i = (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable.Count - 1; i >= 0; i--)
                {
                    if ((_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable[i].Name.Equals(""))
                    {
                        (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable.RemoveAt(i);
                    }
                }

                // Commits any pending activation row edit. A failure anywhere in this block is
                // swallowed, and the LED table is still saved.
                DgLedActivationTable.CommitEdit(DataGridEditingUnit.Row, true);


            }
            catch (Exception)
            {

            }

            // Pending LED and button row edits are committed so the serialized table holds what
            // the grids show.
            DgLedTable.SelectedCells.Clear();
            DgLedTable.CommitEdit(DataGridEditingUnit.Row, true);
            DgButtonTable.CommitEdit(DataGridEditingUnit.Row, true);

            (_sender as MainWindow)._document.Config.ListeLedTable.SerializeLedTable(GalvozaPath.PATH_CONFIGS_LEDS);
        }
        /// <summary>
        /// Validation des parametres de la led dans la fenetre des parametres de LEDs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Type takes the combo position, which equals its key 0..3. BindingData and
            // BindingDiag take the selected key, and keep their value when nothing is selected.
            this.led.Type = cbTypeLedDetail.SelectedIndex;
            // SelectedValue holds the dictionary key as a boxed ushort, so the cast unboxes it.
            // With nothing selected, the ?? keeps the current value.
            this.led.BindingData = (ushort)(cbBindingDataLedDetail.SelectedValue ?? this.led.BindingData);
            this.led.BindingDiag = (ushort)(cbBindingDiagLedDetail.SelectedValue ?? this.led.BindingDiag);

            int tempID = 0;
            // TryParse sets its out value to 0 when parsing fails, so empty or non-numeric text
            // stores 0. For example, 'abc' in tbTrigger1 gives Trigger1 = 0.
            int.TryParse(tbID.Text, out tempID);
            this.led.ID = tempID;

            int tempTrigger1 = 0;
            int.TryParse(tbTrigger1.Text, out tempTrigger1);
            this.led.Trigger1 = tempTrigger1;

            int tempTrigger2 = 0;
            int.TryParse(tbTrigger2.Text, out tempTrigger2);
            this.led.Trigger2 = tempTrigger2;

            uint tempBlinkPeriod = 0;
            // uint.TryParse also fails on negative text, so -5 stores a blink period of 0.
            uint.TryParse(tbBlinkPeriod.Text, out tempBlinkPeriod);
            this.led.BlinkPeriod = tempBlinkPeriod;

            float tempBlinkTreshold = 0;
            // Text the current culture cannot read as a number stores a threshold of 0.
            float.TryParse(tbBlinkTreshold.Text, out tempBlinkTreshold);
            this.led.BlinkTreshold = tempBlinkTreshold;

            // FromArgb(a, r, g, b).ToArgb packs the channels as A<<24 | R<<16 | G<<8 | B, which
            // undoes the byte split in the detail constructor. For example, A 255, R 0, G 255, B 0
            // gives 0xFF00FF00, stored as -16711936.
            System.Drawing.Color tempColorT0 = System.Drawing.Color.FromArgb(cpColorT0.SelectedColor.Value.A,
                                                            cpColorT0.SelectedColor.Value.R,
                                                            cpColorT0.SelectedColor.Value.G,
                                                            cpColorT0.SelectedColor.Value.B);

            this.led.ColorT0 = tempColorT0.ToArgb();

            System.Drawing.Color tempColorT1 = System.Drawing.Color.FromArgb(cpColorT1.SelectedColor.Value.A,
                                                        cpColorT1.SelectedColor.Value.R,
                                                        cpColorT1.SelectedColor.Value.G,
                                                        cpColorT1.SelectedColor.Value.B);
            this.led.ColorT1 = tempColorT1.ToArgb();

            System.Drawing.Color tempColorT2 = System.Drawing.Color.FromArgb(cpColorT2.SelectedColor.Value.A,
                                                        cpColorT2.SelectedColor.Value.R,
                                                        cpColorT2.SelectedColor.Value.G,
                                                        cpColorT2.SelectedColor.Value.B);
            this.led.ColorT2 = tempColorT2.ToArgb();

            // Close raises the window's Closing event before the window goes away.
            Close();
        }
        /// <summary>
        /// Affiche la doc des tables de led
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string applicationDirectory;
                applicationDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string documentationPath = "";
                // Any language other than US opens the French page.
                if (GalvozaPath.LangueSelected.Equals("US"))
                {
                    documentationPath = System.IO.Path.Combine(applicationDirectory, @"documentation\doc_en\led_table_en.html");
                }
                else
                {
                    documentationPath = System.IO.Path.Combine(applicationDirectory, @"documentation\doc_fr\led_table_fr.html");
                }

                // The false argument turns off byte-order-mark detection. The whole page is read
                // into a string and handed to a help window that is not modal.
                using (StreamReader reader = new StreamReader(documentationPath, false))
                {
                    ContextualHelpWindow helpWindow = new ContextualHelpWindow(reader.ReadToEnd());
                    helpWindow.Show();
                }
            }
            catch (Exception error)
            {
                // A missing or unreadable page ends here: the base directory and the error message
                // are logged and flushed, and no window opens.
                GalvozaLogger.Log("applicationDirectory : " + AppDomain.CurrentDomain.BaseDirectory);
                GalvozaLogger.Log("[MainWindow].HelpMenu_Click() : " + error.Message);
                GalvozaLogger.Flush();
            }
        }

        #endregion

        #region DgButton

        /// <summary>
        /// Left empty, so the button grid keeps every column exactly as generated.
        /// </summary>
        private void DgButtonTable_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {

        }

        private void DgButtonTable_CurrentCellChanged(object sender, EventArgs e)
        {
            // Each move to a new cell starts editing it, so a single click is enough to type a
            // value.
            DgButtonTable.BeginEdit();
        }

        /// <summary>
        /// Affiche le num dans le datagrid des boutons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgButtonTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }
        #endregion
        /// <summary>
        /// Affiche le numéro de ligne dans le datagrid des activation de leds.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgLedActivationTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Numbers activation rows from 1, the same way as the LED grid.
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        private void DgLedActivationTable_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
        }

        /// <summary>
        /// Being async void, this returns to the caller at the first await, so the closing handler
        /// continues while the message is on screen. Any exception from the dialog is swallowed
        /// here.
        /// </summary>
        private async void AfficherMessageDonnéeDupliquée(string dataParam, string src)
        {
            try
            {
                MetroDialogSettings dialogSettings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "Ok",
                };
                // The message is ' Table ', the table label, a new line, the localized
                // duplicate-data text and the repeated name in quotes. The title is empty.
                MessageDialogResult result = await DialogManager.ShowMessageAsync(this, " Table " + src + System.Environment.NewLine + Application.Current.Resources["DuplicateDataText"].ToString() + " \"" + dataParam + "\"", "", MessageDialogStyle.Affirmative, dialogSettings);
                if (result == MessageDialogResult.Affirmative)
                {
                    return;
                }
            }
            catch (Exception) { }
        }

        private void DgLedActivationTable_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // When the new current cell is in the Name column, the row is committed before the
                // names are read below.
                if (DgLedActivationTable.CurrentCell.Column.Header.ToString().Equals("Name"))
                {
                    DgLedActivationTable.CommitEdit(DataGridEditingUnit.Row, true);
                }
                DgLedActivationTable.BeginEdit();
                // The names and keys are rebuilt from the live activation list, with OFF prepended
                // when absent. Because keys are positions, removing a row renumbers every name
                // after it.
                ListeActParam.Clear();
                cbActParam.Clear();
                ListeActParam = (from x in (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable
                                 select x.Name).ToList();

                if (ListeActParam.Find(x => x == "OFF") == null)
                {
                    ListeActParam.Insert(0, "OFF");
                }

                foreach (string actParam in ListeActParam)
                {
                    if (actParam != "")
                    {
                        cbActParam.TryAdd((ushort)(ListeActParam.IndexOf(actParam)), actParam);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void DgLedTable_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A new menu and item are created on each right-click and opened at once, before
                // the row is known. When the pointer is over no row, the method returns and the
                // item gets no Click handler.
                ContextMenu cm = new ContextMenu();
                MenuItem mi = new MenuItem();
                mi.Header = Application.Current.Resources["DeleteText"].ToString();
                cm.Items.Add(mi);
                cm.IsOpen = true;

                // e.GetPosition is wrapped in the GetPosition delegate so each row can ask for the
                // pointer position relative to itself.
                this.rowIndex = GetCurrentRowIndex(new GetPosition(e.GetPosition), DgLedTable);

                if (this.rowIndex < 0)
                    return;

                // The row under the pointer is taken on every right-click, so Delete acts on it.
                SelectedLed = DgLedTable.Items[rowIndex] as GalvozaLedVals;

                mi.Click += new RoutedEventHandler(SupprimerLigne);
            }
            catch (Exception)
            {

            }
        }

        private int GetCurrentRowIndex(GetPosition pos, DataGrid dgParam)
        {
            // Returns the index of the first generated row whose bounds contain the pointer, or -1
            // if there is none.
            int curIndex = -1;
            // Only rows that already have containers are tested; with virtualization, rows off
            // screen give null and are skipped.
            for (int i = 0; i < dgParam.Items.Count; i++)
            {
                DataGridRow itm = GetRowItem(i, dgParam);
                if (itm != null && this.GetMouseTargetRow(itm, pos))
                {
                    curIndex = i;
                    break;
                }
            }
            return curIndex;
        }

        private DataGridRow GetRowItem(int index, DataGrid dgParam)
        {
            // Until the containers have been generated, no row can be fetched, so null is returned
            // and the caller finds no row.
            if (dgParam.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;
            return dgParam.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
        }

        private bool GetMouseTargetRow(Visual theTarget, GetPosition position)
        {
            // The row's descendant bounds and the pointer position are both in the row's own
            // coordinates, so a single Contains test decides whether the pointer is over it.
            Rect rect = VisualTreeHelper.GetDescendantBounds(theTarget);
            Point point = position((IInputElement)theTarget);
            return rect.Contains(point);
        }

        private void SupprimerLigne(object sender, RoutedEventArgs e)
        {
            // The first maxLeds rows cannot be deleted, so a delete is refused on them and while 17
            // or fewer rows (the new-item placeholder included) remain.
            if (DgLedTable.Items.Count <= maxLeds + 1 || (SelectedLed != null && (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedTable.IndexOf(SelectedLed) < maxLeds))
            {
                // Example with 20 LEDs plus the placeholder: Items.Count is 21, so a LED at list
                // index 17 is removed while one at index 5 is refused. The message is fixed
                // English text, not a resource.
                MessageBox.Show("You can't delete the first sixteen LEDs");
                SelectedLed = null;
                return;
            }
            // A right-click outside the rows leaves SelectedLed unchanged, possibly null from the
            // last delete, and then nothing is removed.
            if (SelectedLed == null)
                return;
            if ((_sender as MainWindow)._document.Config.ListeLedTable.ListeLedTable.Contains(SelectedLed))
                (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedTable.Remove(SelectedLed);

            DgLedTable.CommitEdit(DataGridEditingUnit.Row, true);
            DgLedTable.BeginEdit();
            // The deleted row is released.
            SelectedLed = null;
        }

        private void DgLedActivationTable_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ContextMenu cm = new ContextMenu();
                MenuItem mi = new MenuItem();
                mi.Header = Application.Current.Resources["DeleteText"].ToString();
                cm.Items.Add(mi);
                cm.IsOpen = true;

                // Same hit test as the LED grid, run against the activation grid's rows.
                this.rowIndex = GetCurrentRowIndex(new GetPosition(e.GetPosition), DgLedActivationTable);

                if (this.rowIndex < 0)
                    return;

                // Activation rows have no protected range, so any row under the pointer can be
                // deleted.
                SelectedLedActivation = DgLedActivationTable.Items[rowIndex] as GalvozaLedActivationParam;

                mi.Click += new RoutedEventHandler(SupprimerLigneLedParam);
            }
            catch (Exception)
            {

            }
        }

        private void SupprimerLigneLedParam(object sender, RoutedEventArgs e)
        {
            // After the removal, the names and keys are rebuilt so the Act Param column stops
            // listing the deleted name. Every name after it moves down one key.
            if (SelectedLedActivation == null)
                return;
            if ((_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable.Contains(SelectedLedActivation))
                (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable.Remove(SelectedLedActivation);

            DgLedActivationTable.CommitEdit(DataGridEditingUnit.Row, true);
            DgLedActivationTable.BeginEdit();
            SelectedLedActivation = null;

            ListeActParam.Clear();
            cbActParam.Clear();
            ListeActParam = (from x in (_sender as MainWindow)._document.Config.ListeLedTable.ListeLedActivationTable
                             select x.Name).ToList();

            if (ListeActParam.Find(x => x == "OFF") == null)
            {
                ListeActParam.Insert(0, "OFF");
            }

            foreach (string actParam in ListeActParam)
            {
                if (actParam != "")
                {
                    cbActParam.TryAdd((ushort)(ListeActParam.IndexOf(actParam)), actParam);
                }
            }
        }
    }
}
