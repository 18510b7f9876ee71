/*
 * Edits the data table of the document held by the MainWindow given to the constructor, in a
 * DataGrid whose columns are generated from GalvozaDataVals properties. The constructor fills
 * key-to-label dictionaries from document tables, fixed lists and the MxItems.xml resource.
 * DgDataTable_AutoGeneratingColumn turns many columns into AutoCommitComboBoxColumn instances
 * bound to those dictionaries, so rows store keys and show labels. In RTCM mode the grid shows one
 * of several int-keyed tables, navigated with header buttons. Priority choices keep
 * GalvozaAppServices.priorityLabels and diagnostic priorities consistent through
 * UpdatePriorityList. Closing removes empty-named rows, checks duplicate names, serializes the
 * tables and passes their names to canDataInfos.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Collections.Generic;
using DashEditor.Model;
using DashEditor.Utils;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using MahApps.Metro.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using MahApps.Metro.Controls.Dialogs;
using DashEditor.Model.Datas;
using System.Collections.Specialized;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Logique d'interaction pour DataTableEditor.xaml
    /// </summary>
    public partial class DataTableEditor : MetroWindow
    {
        #region Variable Declaration
   
        /// <summary>
        /// Not created here. The constructor builds it as a copy of cbCanPosVals (keys 0 to 7) and
        /// adds keys 8 to 15, so it ends with 16 entries; until then it is null.
        /// </summary>
        private Dictionary<ushort, string> cbCanOffsetVals;
        /// <summary>
        /// Each cb dictionary feeds one or more combobox columns. Those columns write "Key" into
        /// the row and show "Value". For the dictionaries built from document tables, a key is a
        /// position in the matching list, so changing the order of that list changes what a stored
        /// key means.
        /// </summary>
        private Dictionary<ushort, string> cbSrcAlertVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbAlertMsgVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbEnumVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbConvTypeVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbCanIdsVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbCanSizeVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbCanSignedVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbCanOrderVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbCanPosVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbPosModeVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbCanFreqAcquiVals = new Dictionary<ushort, string>();
        private Dictionary<ushort, string> cbDataSourceVals = new Dictionary<ushort, string>();
        /// <summary>
        /// Keyed by uint from the MxItems.xml resource and shared by the Mx0 to Mx7 columns. It
        /// stays empty when that resource cannot be read.
        /// </summary>
        private Dictionary<uint, string> cbMxValues = new Dictionary<uint, string>();
        /// <summary>
        /// Keyed by int rather than ushort. Key 0 is "OFF" and key 1 is "MIN-MAX" when the
        /// constructor inserts them, and data row names follow from there.
        /// </summary>
        private Dictionary<int, string> cbSrcFaultValues = new Dictionary<int, string>();
        private Dictionary<ushort, string> cbOpAlertValues = new Dictionary<ushort, string>();
        private List<string> ListeDiags = new List<string>();
        /// <summary>
        /// Name lists read from the document in the constructor. Each one gets "OFF" inserted at
        /// position 0 when absent, so in that case key 0 of the dictionary built from it is "OFF".
        /// </summary>
        private List<string> ListeData = new List<string>();
        private List<string> ListeCanIds = new List<string>();
        private List<string> ListeAlertMsg = new List<string>();
        private List<string> ListeEnum = new List<string>();
        private List<string> ListeSrcFault = new List<string>();

        /// <summary>
        /// Grid index of a row, or -1 for none. The drag start, the right-click menu and the Enter
        /// key all set it, and DgDataTable_Drop reads it as the dragged row, so any of them can
        /// overwrite the value another one set.
        /// </summary>
        private int rowIndex = -1;
        /// <summary>
        /// Row cap used by dgDataTable_LoadingRow. Once the grid holds maxDatas items plus the
        /// new-item placeholder, a pending new row is committed and adding rows is turned off.
        /// </summary>
        private int maxDatas = 400;
        /// <summary>
        /// Gate for PriorityComboSelectionChanged: while true, the handler ignores
        /// SelectionChanged. It starts true, so events raised while the grid builds its comboboxes
        /// are ignored until DgDataTable_Loaded sets it false.
        /// </summary>
        private bool isCancelled = true;
        /// <summary>
        /// Declared with new, so inside this class it hides the inherited IsLoaded property. Only
        /// DgDataTable_Loaded sets it, and PriorityComboSelectionChanged reads this field, not the
        /// framework value.
        /// </summary>
        private new bool IsLoaded;

        /// <summary>
        /// CopiedData is the source row for the paste entry (CollerNouveau), and SelectedData is
        /// the row targeted by Delete (SupprimerLigne). The right-click handler sets both.
        /// </summary>
        private GalvozaDataVals CopiedData;
        private GalvozaDataVals SelectedData;
        /// <summary>
        /// Written only by PriorityComboSelectionChanged and read only by UpdatePriorityList. They
        /// start as an empty name and slot 0.
        /// </summary>
        private string lastDataUpdated = "";
        private int lastindexUpdated;
        /// <summary>
        /// Kept as object and cast with as MainWindow at every use. An argument of another type
        /// yields null, and the first member access then throws NullReferenceException, which the
        /// surrounding catch blocks log or swallow.
        /// </summary>
        private object _sender;

        /// <summary>
        /// Key of the RTCM table shown. Prev and Next step it by one and index the dictionary with
        /// it, which works only while keys run from 0 to Count - 1 with no gap. Keys created by Add
        /// RTCM (highest key + 1, or 0) keep that pattern.
        /// </summary>
        private int currentRTCM;
        #endregion

        #region Constructor
        /// <summary>
        /// Reads everything through the MainWindow's _document, so that document must already be
        /// loaded. An exception ends construction early and is logged and flushed, but the window
        /// still opens with whatever was set up so far. Combobox columns whose dictionaries were
        /// never filled then offer empty lists.
        /// </summary>
        public DataTableEditor(object senderParam)
        {
            try
            {
                // Reset to null only in DgDataTable_Loaded, so the wait cursor stays until the
                // grid has loaded.
                Mouse.OverrideCursor = Cursors.Wait;
                _sender = senderParam;
                InitializeComponent();
                // In RTCM mode the header controls are built in code and placed in the RTCM and
                // MenuRTCM elements declared in the XAML.
                if ((_sender as MainWindow)._document.Situation.ecuType.Equals("RTCM"))
                {
                    StackPanel menu = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                    };
                    menu.Width = 200;
                    Label lbl = new Label();
                    lbl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    lbl.Content = "RTCM index";
                    TextBox rtcmIndex = new TextBox();
                    rtcmIndex.IsEnabled = false;
                    rtcmIndex.Width = 50;
                    // The read-only box shows the key the next Add RTCM would use, computed once
                    // here: no tables gives 0, and keys 0, 1 and 2 give 3. Nothing shown refreshes
                    // it after a table is added.
                    int nextRtcmIndex = 0;
                    // When the dictionary is null, an empty one is created so BtnAddRTCM_Click has
                    // a collection to add to, and the index box then stays empty.
                    if ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable != null)
                    {
                        if ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable.Count == 0)
                            nextRtcmIndex = 0;
                        else
                            nextRtcmIndex = (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable.Max(x => x.Key) + 1;
                        rtcmIndex.Text = nextRtcmIndex.ToString();
                    }
                    else
                    {
                        (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable = new Dictionary<int, ObservableCollection<GalvozaDataVals>>();
                    }
                    Button add = new Button();
                    add.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    add.Content = "Add RTCM";
                    add.Width = 75;
                    add.BorderBrush = Brushes.Black;
                    add.Background = Brushes.SteelBlue;
                    add.Foreground = Brushes.Black;
                    add.Click += BtnAddRTCM_Click;
                    menu.Children.Add(lbl);
                    menu.Children.Add(rtcmIndex);
                    menu.Children.Add(add);
                    RTCM.Header = menu;

                    StackPanel rtcmNav = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                    };
                    rtcmNav.Width = 150;
                    Button prev = new Button();
                    prev.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    prev.Content = "Prev";
                    prev.Width = 75;
                    prev.BorderBrush = Brushes.Black;
                    prev.Background = Brushes.SteelBlue;
                    prev.Foreground = Brushes.Black;
                    prev.Click += BtnPrev_Click;
                    Button next = new Button();
                    next.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    next.Content = "Next";
                    next.Width = 75;
                    next.BorderBrush = Brushes.Black;
                    next.Background = Brushes.SteelBlue;
                    next.Foreground = Brushes.Black;
                    next.Click += BtnNext_Click;
                    rtcmNav.Children.Add(prev);
                    rtcmNav.Children.Add(next);
                    MenuRTCM.Header = rtcmNav;

                    if ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable == null)
                        return;
                    // With no table the grid starts empty. Otherwise it shows the table under key
                    // 0, which matches the initial value 0 of currentRTCM.
                    if ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable.Count == 0)
                        DgDataTable.ItemsSource = null;
                    else
                        DgDataTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable[0];
                }
                else
                {
                    // Outside RTCM mode the navigation and add controls are hidden and the grid
                    // edits ListeDataTable directly. Edits, drags, deletes and pastes therefore
                    // change the document's collection in place.
                    MenuRTCM.Visibility = Visibility.Hidden;
                    AddRTCM.Visibility = Visibility.Hidden;
                    DgDataTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable;
                }

                // The filter is set on the default view of ListeDataTable, which is the view a
                // grid bound to that collection uses. In non-RTCM mode, rows with a null or empty
                // Name, and items that are not GalvozaDataVals, are not shown. RTCM tables have
                // their own views and are not filtered here.
                CollectionViewSource.GetDefaultView((_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable).Filter = item =>
                {
                    GalvozaDataVals kv = item as GalvozaDataVals;
                    if (kv == null) return false;
                    return !String.IsNullOrEmpty(kv.Name);
                };

                // Alert message names keep their table order after the inserted entries, so an
                // alert message's key is its position in this list. For example, with "OFF" and
                // the second entry both inserted, the first table entry has key 2.
                ListeAlertMsg = (_sender as MainWindow)._document.Config.ListeAlertMsgTable.ListeAlertMsgTable.Select(x => x.Name).ToList();
                if (ListeAlertMsg.Find(x => x == "OFF") == null)
                    ListeAlertMsg.Insert(0, "OFF");
                if (ListeAlertMsg.Find(x => x == "NAME+VALUE") == null)
                    ListeAlertMsg.Insert(1, "NAME+ VALUE");
                // The same data table names feed the SrcAlert, SrcAlert2, SrcAlert3 and ExtColor
                // columns. These columns store a position in ListeDataTable, shifted by one when
                // "OFF" was inserted.
                ListeData = (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();
                if (ListeData.Find(x => x == "OFF") == null)
                    ListeData.Insert(0, "OFF");

                // The IDs of the configured receive frames become the choices of the CANID column,
                // in configuration order.
                ListeCanIds = (_sender as MainWindow)._document.Config.CanConfiguration.CanConfig.ListeRxFrames.Select(x => x.ID).ToList();
                if (ListeCanIds.Find(x => x == "OFF") == null)
                    ListeCanIds.Insert(0, "OFF");

                // Keys come from IndexOf, which returns the first position of a value. With names
                // ["OFF","A","B","A"] the keys are 0, 1, 2 and then 1 again. That last Add throws,
                // the error is logged, and key 3 is left out, so a duplicated name leaves a gap in
                // the keys.
                foreach (string src in ListeData)
                {
                    try
                    {
                        this.cbSrcAlertVals.Add((ushort)ListeData.IndexOf(src), src);
                    }
                    catch (Exception ex)
                    {
                        GalvozaLogger.Log("[DataTableEditor].DataTableEditor() : " + ex.Message);
                    }
                }

                // The same IndexOf keying applies to alert messages: a repeated message name is
                // logged and skipped, leaving its position without a key.
                foreach (string alert in ListeAlertMsg)
                {
                    try
                    {
                        this.cbAlertMsgVals.Add((ushort)ListeAlertMsg.IndexOf(alert), alert);
                    }
                    catch (Exception ex)
                    {
                        GalvozaLogger.Log("[DataTableEditor].DataTableEditor() : " + ex.Message);
                    }
                }

                // Enumeration names, with "OFF" first when absent, feed the Enums column through
                // cbEnumVals.
                ListeEnum = (_sender as MainWindow)._document.Config.ListeEnumerationTable.ListeEnumerationTable.Select(x => x.Name).ToList();
                if (ListeEnum.Find(x => x == "OFF") == null)
                    ListeEnum.Insert(0, "OFF");
                foreach (string src in ListeEnum)
                {
                    try
                    {
                        this.cbEnumVals.Add((ushort)ListeEnum.IndexOf(src), src);
                    }
                    catch (Exception ex)
                    {
                        GalvozaLogger.Log("[DataTableEditor].DataTableEditor() : " + ex.Message);
                    }
                }

                // With names ["RPM","SPD"] and neither entry present, the list becomes
                // ["OFF","MIN-MAX","RPM","SPD"]. Data names therefore start at key 2 in
                // cbSrcFaultValues but at key 1 in cbSrcAlertVals.
                ListeSrcFault = (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();
                if (ListeSrcFault.Find(x => x == "OFF") == null)
                    ListeSrcFault.Insert(0, "OFF");
                if (ListeSrcFault.Find(x => x == "MIN-MAX") == null)
                    ListeSrcFault.Insert(1, "MIN-MAX");
                foreach (string src in ListeSrcFault)
                {
                    try
                    {
                        this.cbSrcFaultValues.Add(ListeSrcFault.IndexOf(src), src);
                    }
                    catch (Exception ex)
                    {
                        GalvozaLogger.Log("[DataTableEditor].DataTableEditor() : " + ex.Message);
                    }
                }

                // CAN IDs are keyed by a running counter instead of IndexOf, so a repeated ID
                // still gets its own key. The counter moves only after a successful Add.
                ushort j = 0;
                foreach(string can in ListeCanIds)
                {
                    try
                    {
                        this.cbCanIdsVals.Add(j, can);
                        j++;
                    }
                    catch (Exception ex)
                    {
                        GalvozaLogger.Log("[DataTableEditor].DataTableEditor() : " + ex.Message);
                    }
                }

                // In the fixed lists that follow, the key is the code stored in the row and the
                // string is only its label. Reordering entries would change the meaning of saved
                // values.
                cbConvTypeVals.Add(0, eConvType.LINEAR.ToString());
                cbConvTypeVals.Add(1, eConvType.BY_PART.ToString());

                // Size codes 0 to 11: keys 0 to 3 are labelled "1", "2", "4" and "4f", and keys 4
                // to 11 are labelled "String_1" to "String_8".
                cbCanSizeVals.Add(0, "1");
                cbCanSizeVals.Add(1, "2");
                cbCanSizeVals.Add(2, "4");
                cbCanSizeVals.Add(3, "4f");
                cbCanSizeVals.Add(4, "String_1");
                cbCanSizeVals.Add(5, "String_2");
                cbCanSizeVals.Add(6, "String_3");
                cbCanSizeVals.Add(7, "String_4");
                cbCanSizeVals.Add(8, "String_5");
                cbCanSizeVals.Add(9, "String_6");
                cbCanSizeVals.Add(10, "String_7");
                cbCanSizeVals.Add(11, "String_8");

                cbCanSignedVals.Add(0, eSigned.UNSIGNED.ToString());
                cbCanSignedVals.Add(1, eSigned.SIGNED.ToString());

                cbCanOrderVals.Add(0, eOrder.MSB_LSB.ToString());
                cbCanOrderVals.Add(1, eOrder.LSB_MSB.ToString());

                cbCanPosVals.Add(0, "0");
                cbCanPosVals.Add(1, "1");
                cbCanPosVals.Add(2, "2");
                cbCanPosVals.Add(3, "3");
                cbCanPosVals.Add(4, "4");
                cbCanPosVals.Add(5, "5");
                cbCanPosVals.Add(6, "6");
                cbCanPosVals.Add(7, "7");

                cbPosModeVals.Add(0, "Fixed");
                cbPosModeVals.Add(1, "Inc");

                // Copying cbCanPosVals gives keys 0 to 7, and keys 8 to 15 are then added. So
                // SHIFT offers 0 to 15 while POS offers only 0 to 7.
                cbCanOffsetVals = new Dictionary<ushort, string>(cbCanPosVals);
                cbCanOffsetVals.Add(8, "8");
                cbCanOffsetVals.Add(9, "9");
                cbCanOffsetVals.Add(10, "10");
                cbCanOffsetVals.Add(11, "11");
                cbCanOffsetVals.Add(12, "12");
                cbCanOffsetVals.Add(13, "13");
                cbCanOffsetVals.Add(14, "14");
                cbCanOffsetVals.Add(15, "15");

                // Acquisition frequency codes run from 0 to 8, with 0 meaning "OFF" and code 3
                // meaning 5 Hz, so the stored code is not the frequency itself.
                cbCanFreqAcquiVals.Add(0, "OFF");
                cbCanFreqAcquiVals.Add(1, "1 Hz");
                cbCanFreqAcquiVals.Add(2, "2 Hz");
                cbCanFreqAcquiVals.Add(3, "5 Hz");
                cbCanFreqAcquiVals.Add(4, "10 Hz");
                cbCanFreqAcquiVals.Add(5, "20 Hz");
                cbCanFreqAcquiVals.Add(6, "50 Hz");
                cbCanFreqAcquiVals.Add(7, "100 Hz");
                cbCanFreqAcquiVals.Add(8, "200 Hz");

                // Comparison operators keyed 0 to 4, shared by the OpAlert and OpFault columns.
                cbOpAlertValues.Add(0, " > ");
                cbOpAlertValues.Add(1, " >= ");
                cbOpAlertValues.Add(2, " = ");
                cbOpAlertValues.Add(3, " <= ");
                cbOpAlertValues.Add(4, " < ");

                // Data source keys are positions in ListDataSourceItems, not the keys of those
                // items; only each item's Value is shown.
                ushort i = 0;
                foreach (XapDataSourceKeyValueItem keyVal in (_sender as MainWindow)._document.DataSourceItems.ListDataSourceItems)
                {
                    cbDataSourceVals.Add(i, keyVal.Value);
                    i++;
                }

                // If reading the resource fails, this default instance is kept, the failure is
                // logged and construction goes on.
                XapListMxItems xmlMxItems = new XapListMxItems();

                try
                {
                    // MxItems.xml is read as an application resource through a pack URI and
                    // deserialized with XmlSerializer into XapListMxItems.
                    StreamReader mxReader = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/MxItems.xml")).Stream);
                    XmlSerializer mxSerializer = new XmlSerializer(typeof(XapListMxItems));
                    xmlMxItems = (XapListMxItems)mxSerializer.Deserialize(mxReader);
                    mxReader.Close();
                }
                catch (Exception e)
                {
                    DashEditor.Utils.GalvozaLogger.Log("[DataTableEditor].LoadMultiplexingItems : " + e.Message);
                }

                foreach (XapMultiplexingKeyValueItem keyVal in xmlMxItems.ListMxItems)
                {
                    // Add throws on a repeated Key. That exception reaches the outer catch, which
                    // ends construction before the CollectionChanged subscription below.
                    cbMxValues.Add(keyVal.Key, keyVal.Value);
                }

                (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.CollectionChanged += ListeDataTable_CollectionChanged;
            }
            catch (Exception ex)
            {
                // Failures from any step above land here, so later steps, including the
                // subscription to ListeDataTable changes, are skipped.
                GalvozaLogger.Log("[DataTableEditor].DataTableEditor() : " + ex.Message);
                GalvozaLogger.Flush();
            }
        }
        #endregion
        /// <summary>
        /// Runs on every change to ListeDataTable, so priority labels follow additions and
        /// removals. That includes each Remove and Insert of a drag reorder and the Clear from
        /// RAZDatas.
        /// </summary>
        private void ListeDataTable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdatePriorityList();
        }

        /// <summary>
        /// Rebuilds GalvozaAppServices.priorityLabels from the data rows with a nonzero PriorA. A
        /// row with PriorA 3 and Name "RPM" sets slot 3 to "3 A: RPM", and a diagnostic holding
        /// priority 3 has its Priority set to 0, so a data row takes a shared priority from a
        /// diagnostic. Exceptions are swallowed per row and overall, so a failure leaves the labels
        /// partly updated.
        /// </summary>
        private void UpdatePriorityList()
        {
            try
            {
                foreach (GalvozaDataVals item in (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Where(x => x.PriorA != 0))
                {
                    try
                    {
                        if (item.PriorA == 0)
                        {
                            if (GalvozaAppServices.priorityLabels.Values.Any(x => x.Contains(item.Name)))
                                foreach (KeyValuePair<int, string> val in GalvozaAppServices.priorityLabels.Where(x => x.Value.Contains(item.Name)))
                                {
                                    GalvozaAppServices.priorityLabels[val.Key] = val.Key.ToString();
                                }
                        }
                        else
                        {
                            // Only the first diagnostic found with that priority is cleared.
                            if ((_sender as MainWindow)._document.Config.ListeDiagTable.ListeDiagTable.Any(x => x.Priority == item.PriorA))
                            {
                                GalvozaDiagVals dv = (_sender as MainWindow)._document.Config.ListeDiagTable.ListeDiagTable.First(x => x.Priority == item.PriorA);
                                GalvozaAppServices.priorityLabels[item.PriorA] = item.PriorA.ToString();
                                dv.Priority = 0;
                            }
                            GalvozaAppServices.priorityLabels[item.PriorA] = item.PriorA.ToString() + " A: " + item.Name;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                // This matches by substring, so a name contained in another name, such as "RPM"
                // inside "RPM2", also resets that other slot unless it is the slot just chosen.
                // Before any priority edit lastDataUpdated is "", and no slot is reset.
                foreach (KeyValuePair<int, string> val in GalvozaAppServices.priorityLabels.Where(x => lastDataUpdated != "" && x.Value.Contains(lastDataUpdated)))
                {
                    // With lastDataUpdated "RPM" and lastindexUpdated 5, the labels {3: "3 A:
                    // RPM", 5: "5 A: RPM"} become {3: "3", 5: "5 A: RPM"}.
                    if (val.Key != lastindexUpdated)
                    {
                        GalvozaAppServices.priorityLabels[val.Key] = val.Key.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region RTCM Datatable
        /// <summary>
        /// Stops at Count - 1, otherwise steps forward one key. The dictionary is indexed with
        /// currentRTCM as a key, and a missing key throws KeyNotFoundException, which is logged.
        /// </summary>
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (currentRTCM == (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable.Count - 1)
                    return;
                currentRTCM++;
                DgDataTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable[currentRTCM];
            }
            catch (Exception ex)
            {
                GalvozaLogger.Log("[DataTableEditor].BtnNext_Click() : " + ex.Message);
                GalvozaLogger.Flush();
            }

        }

        /// <summary>
        /// Stops at 0; otherwise steps back one key and shows that table.
        /// </summary>
        private void BtnPrev_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (currentRTCM == 0)
                    return;
                currentRTCM--;
                DgDataTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable[currentRTCM];
            }
            catch (Exception ex)
            {
                GalvozaLogger.Log("[DataTableEditor].BtnPrev_Click() : " + ex.Message);
                GalvozaLogger.Flush();
            }
        }

        /// <summary>
        /// The loaded file becomes a new RTCM table under the next free key and is shown at once,
        /// and currentRTCM follows it.
        /// </summary>
        private void BtnAddRTCM_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only one existing .xml file can be chosen. Cancelling the dialog leaves the
                // tables and the grid unchanged.
                OpenFileDialog oFD = new OpenFileDialog();
                oFD.Multiselect = false;
                oFD.Title = "";
                oFD.ValidateNames = true;
                oFD.CheckFileExists = true;
                oFD.CheckPathExists = true;
                oFD.DefaultExt = "xml";
                oFD.Filter = "xml files (*.xml)|*.xml";
                if (oFD.ShowDialog() == true)
                {
                    // The next free key is the highest key plus one, so keys {0, 1} give 2. An
                    // empty or null dictionary gives 0.
                    int key;
                    if ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable != null)
                    {
                        if ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable.Count == 0)
                            key = 0;
                        else
                            key = (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable.Max(x => x.Key) + 1;
                    }
                    else
                    {
                        key = 0;
                    }
                    ObservableCollection<GalvozaDataVals> val = new ObservableCollection<GalvozaDataVals>();

                    // The XML must deserialize to ObservableCollection<GalvozaDataVals>. A
                    // malformed file throws, the error is logged, and no table is added.
                    StreamReader fs = new StreamReader(oFD.FileName, false);
                    XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaDataVals>));
                    val = (ObservableCollection<GalvozaDataVals>)serializer.Deserialize(fs);
                    fs.Close();
                    (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable.Add(key, val);
                    DgDataTable.ItemsSource = val;
                    currentRTCM = key;

                }
            }
            catch (Exception ex)
            {
                GalvozaLogger.Log("[DataTableEditor].BtnAddRTCM_Click() : " + ex.Message);
                GalvozaLogger.Flush();
            }
        }
        #endregion

        #region Datatable Drag/Drop
        /// <summary>
        /// Starts a row drag only when the press lands on cell content whose visual parent is a
        /// ContentPresenter and the current column is Name, or there is no current column yet. The
        /// row under the pointer is found by hit-testing, selected, and passed as the drag data.
        /// </summary>
        private void DgDataTable_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The null-conditional gives null for an element with no visual parent, and null
                // never equals typeof(ContentPresenter), so such presses are ignored.
                if (VisualTreeHelper.GetParent((DependencyObject)e.OriginalSource)?.GetType() == typeof(ContentPresenter))
                {
                    if ((sender as DataGrid).CurrentColumn != null)
                    {
                        // The header is compared as an object with the string "Name". This relies
                        // on the generated Name column keeping its property name as header text.
                        if (!(sender as DataGrid).CurrentColumn.Header.Equals("Name"))
                            return;
                    }
                    rowIndex = GetCurrentRowIndex(e.GetPosition);
                    if (rowIndex < 0)
                        return;
                    DgDataTable.SelectedIndex = rowIndex;
                    GalvozaDataVals selectedDatas = DgDataTable.Items[rowIndex] as GalvozaDataVals;
                    if (selectedDatas == null)
                        return;
                    // DoDragDrop blocks until the drag ends, so DgDataTable_Drop runs inside this
                    // call. The dragged item is selected again afterwards when DoDragDrop reports
                    // an effect other than None.
                    if (DragDrop.DoDragDrop(DgDataTable, selectedDatas, DragDropEffects.Move)
                                        != DragDropEffects.None)
                    {
                        DgDataTable.SelectedItem = selectedDatas;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void DgDataTable_Drop(object sender, DragEventArgs e)
        {
            // A drop is ignored when no source row is recorded, when the pointer is over no row,
            // or when it is over the dragged row itself.
            if (rowIndex < 0)
                return;
            int index = this.GetCurrentRowIndex(e.GetPosition);
            if (index < 0)
                return;
            if (index == rowIndex)
                return;
            // Dropping onto the last row of the grid is refused with a message.
            if (index == DgDataTable.Items.Count - 1)
            {
                MessageBox.Show("This row-index cannot be drop");
                return;
            }
            // Grid indexes count only the rows the grid shows (rows with an empty name are hidden
            // by the filter), so the dragged row and the drop row are found by item in the table
            // shown (ListeDataTable or the RTCM table).
            ObservableCollection<GalvozaDataVals> shownTable = DgDataTable.ItemsSource as ObservableCollection<GalvozaDataVals>;
            // The target position is taken before the removal. In [A,B,C,D,E,F], dragging B onto E
            // gives target 4; removing B and inserting at 4 gives [A,C,D,E,B,F], so B lands after
            // E. Dragging E onto B gives target 1 and [A,E,B,C,D,F], so E lands before B.
            GalvozaDataVals dataVals = DgDataTable.Items[rowIndex] as GalvozaDataVals;
            int target = shownTable.IndexOf(DgDataTable.Items[index] as GalvozaDataVals);
            shownTable.Remove(dataVals);
            shownTable.Insert(target, dataVals);
            // Rebinding reloads the rows, which makes dgDataTable_LoadingRow set the row headers
            // again for the new order.
            UpdateColor();
        }

        /// <summary>
        /// Compares the pointer position, taken relative to the row, with the bounds of the row's
        /// visual descendants in the row's own coordinates.
        /// </summary>
        private bool GetMouseTargetRow(Visual theTarget, GetPosition position)
        {
            Rect rect = VisualTreeHelper.GetDescendantBounds(theTarget);
            Point point = position((IInputElement)theTarget);
            return rect.Contains(point);
        }

        /// <summary>
        /// Returns null until the generator has produced containers. It also returns null for rows
        /// with no container, such as rows scrolled out of a virtualized grid; GetCurrentRowIndex
        /// skips those.
        /// </summary>
        private DataGridRow GetRowItem(int index)
        {
            if (DgDataTable.ItemContainerGenerator.Status
                    != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;
            return DgDataTable.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
        }

        /// <summary>
        /// Scans every item from the top and returns the first row whose bounds contain the
        /// pointer, or -1 if none does. Items counts only the rows the view shows, so the result is
        /// a grid index, not an index into the table.
        /// </summary>
        private int GetCurrentRowIndex(GetPosition pos)
        {
            int curIndex = -1;
            for (int i = 0; i < DgDataTable.Items.Count; i++)
            {
                DataGridRow itm = GetRowItem(i);
                if (itm != null && GetMouseTargetRow(itm, pos))
                {
                    curIndex = i;
                    break;
                }
            }
            return curIndex;
        }

        private DataGridCell GetColumnItem(int index)
        {
            if (DgDataTable.ItemContainerGenerator.Status
                    != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;
            return DgDataTable.ItemContainerGenerator.ContainerFromIndex(index) as DataGridCell;
        }

        private DataGridCell GetCurrentColumnIndex(GetPosition pos)
        {
            for (var i = 0; i < DgDataTable.Items.Count; i++)
            {
                var itm = GetColumnItem(i);
                return itm;
            }
            return null;
        }

        private void dgDataTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            //OK this is quick and dirty but it works: find the Model values index when the Datagrid 
            // is doing row virtualization with a “live” collection view
            e.Row.Header = e.Row.GetIndex().ToString();
            IEditableCollectionView view = DgDataTable.Items;
            // With maxDatas at 400, this fires when the grid holds 400 rows plus the placeholder,
            // 401 items. The pending row is committed and CanUserAddRows is turned off, and
            // nothing shown turns it back on.
            if (DgDataTable.Items.Count == (maxDatas + 1))//item place holder
            {
                //this is isAdding, commit it
                if (view.IsAddingNew)
                {
                    view.CommitNew();
                    DgDataTable.CanUserAddRows = false;
                }
            }
        }
        #endregion

        #region Datatable General Functions

        /// <summary>
        /// Runs once per public property of GalvozaDataVals while the grid generates columns. The
        /// checks are independent if blocks rather than an else chain, so several can apply to one
        /// property, and setting e.Cancel drops the column whatever later blocks do. Blocks that
        /// create an AutoCommitComboBoxColumn bind it so the dictionary Key is written into the
        /// property and its Value is shown.
        /// </summary>
        private void DgDataTable_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == "BGColor" || e.PropertyName == "ALColor" || e.PropertyName == "WLColor" || e.PropertyName == "NColor" || e.PropertyName == "WHColor" || e.PropertyName == "AHColor" ||
                e.PropertyName == "Value" || e.PropertyName == "NameBytes" || e.PropertyName == "BG")
            {
                e.Column.Visibility = Visibility.Hidden;
                e.Cancel = true;
            }
            // When the document is flagged iscrypted, the conversion, threshold, CAN, multiplexing
            // and PosMode columns are not generated, so those values can be neither seen nor
            // edited here.
            if ((_sender as MainWindow)._document.Situation.iscrypted)
            {
                if (e.PropertyName == "Gain" || e.PropertyName == "Offset" || e.PropertyName == "ConvType" || e.PropertyName == "TrsholdX1" || e.PropertyName == "TrsholdY1" || e.PropertyName == "TrsholdX2" || e.PropertyName == "TrsholdY2" || e.PropertyName == "TrsholdX3" || e.PropertyName == "TrsholdY3" || e.PropertyName == "TrsholdX4" || e.PropertyName == "TrsholdY4" || e.PropertyName == "TrsholdX5" || e.PropertyName == "TrsholdY5" || e.PropertyName == "TrsholdX6" || e.PropertyName == "TrsholdY6" ||
                    e.PropertyName == "OpenCanTrame" || e.PropertyName == "OpenCanSize" || e.PropertyName == "OpenCanPos" || e.PropertyName == "OpenCanSigned" || e.PropertyName == "OpenCanOrder" || e.PropertyName == "OpenCanMask" || e.PropertyName == "OpenCanOffset" ||
                    e.PropertyName == "Mx0" || e.PropertyName == "Mx1" || e.PropertyName == "Mx2" || e.PropertyName == "Mx3" || e.PropertyName == "Mx4" || e.PropertyName == "Mx5" || e.PropertyName == "Mx6" || e.PropertyName == "Mx7" ||
                    e.PropertyName == "PosMode")
                {
                    e.Column.Visibility = Visibility.Hidden;
                    e.Cancel = true;
                }
            }
            // Gain and Offset keep their generated text columns and only get a light sky blue
            // background.
            if (e.PropertyName == "Gain" || e.PropertyName == "Offset")
            {
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightSkyBlue)));
            }
            // SetToolTip sets HeaderStyle on the current e.Column. Each block that later replaces
            // e.Column calls it again, because the replacement column has no header style.
            SetToolTip(e);
            if (e.PropertyName == "BGColor" || e.PropertyName == "ALColor")
            {
                e.Column.Visibility = Visibility.Hidden;
                e.Cancel = true;
            }
            if (e.PropertyName == "SrcAlert")
            {
                // SrcAlert stores a key from cbSrcAlertVals, which is the position of a data name
                // in ListeData. Its header is shown as SrcAlert1.
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSrcAlertVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("SrcAlert");
                e.Column.Header = "SrcAlert1";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            // TrigAlert keeps its generated column; only the header text changes.
            if (e.PropertyName == "TrigAlert")
            {
                e.Column.Header = "TrigAlert1";
            }
            // OpAlert, OpAlert2, OpAlert3, OpFault1 and OpFault2 all share cbOpAlertValues, so
            // they store the same operator codes 0 to 4.
            if (e.PropertyName == "OpAlert")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbOpAlertValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpAlert");
                e.Column.Header = "OpAlert1";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "SrcAlert2")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSrcAlertVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("SrcAlert2");
                e.Column.Header = "SrcAlert2";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "OpAlert2")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbOpAlertValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpAlert2");
                e.Column.Header = "OpAlert2";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "SrcAlert3")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSrcAlertVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("SrcAlert3");
                e.Column.Header = "SrcAlert3";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "OpAlert3")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbOpAlertValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpAlert3");
                e.Column.Header = "OpAlert3";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            // The five message columns DiagAL, DiagAH, DiagD, DiagWL and DiagWH share
            // cbAlertMsgVals and use Msg headers instead of their property names.
            if (e.PropertyName == "DiagAL")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbAlertMsgVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("DiagAL");
                e.Column.Header = "MsgAL";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "DiagAH")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbAlertMsgVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("DiagAH");
                e.Column.Header = "MsgAH";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "DiagD")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbAlertMsgVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("DiagD");
                e.Column.Header = "MsgFault";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "DiagWL")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbAlertMsgVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("DiagWL");
                e.Column.Header = "MsgWL";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "DiagWH")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbAlertMsgVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("DiagWH");
                e.Column.Header = "MsgWH";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "ConvType")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbConvTypeVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("ConvType");
                e.Column.Header = "Conv";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            // EnumSrc stores a position in ListeEnum, where key 0 is "OFF" when that entry was
            // inserted.
            if (e.PropertyName == "EnumSrc")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbEnumVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("EnumSrc");
                e.Column.Header = "Enums";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            // DataSource stores the position of the chosen item in ListDataSourceItems.
            if (e.PropertyName == "DataSource")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbDataSourceVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("DataSource");
                e.Column.Header = "Data Source";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            // CANID stores the running counter key from cbCanIdsVals, so the stored value follows
            // the order of ListeRxFrames, not the ID text.
            if (e.PropertyName == "OpenCanTrame")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbCanIdsVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpenCanTrame");
                e.Column.Header = "CANID";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "OpenCanSize")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbCanSizeVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpenCanSize");
                e.Column.Header = "SIZE";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "OpenCanSigned")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbCanSignedVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpenCanSigned");
                e.Column.Header = "SIGNED";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "OpenCanOrder")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbCanOrderVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpenCanOrder");
                e.Column.Header = "ORDER";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            // OpenCanMask stays a generated text column and is only styled.
            if (e.PropertyName == "OpenCanMask")
            {
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            // PosMode stores 0 for "Fixed" and 1 for "Inc".
            if (e.PropertyName == "PosMode")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbPosModeVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("PosMode");
                e.Column.Header = "Pos Mode";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "OpenCanPos")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbCanPosVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpenCanPos");
                e.Column.Header = "POS";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "OpenCanOffset")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbCanOffsetVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpenCanOffset");
                e.Column.Header = "SHIFT";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "FreqAcq")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbCanFreqAcquiVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("FreqAcq");
                e.Column.Header = "FreqAcq";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightCoral)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            // The colour columns take their cell style from grid resources by name, and
            // FindResource throws when a style is missing. DgDataTable_CurrentCellChanged checks
            // these same headers to open the colour picker.
            if (e.PropertyName.Equals("BG"))
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerCellBG") as Style;
                SetToolTip(e);
            }
            if (e.PropertyName.Equals("AL"))
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerCellAL") as Style;
                SetToolTip(e);
            }
            if (e.PropertyName.Equals("WL"))
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerCellWL") as Style;
                SetToolTip(e);
            }
            if (e.PropertyName.Equals("N"))
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerCellN") as Style;
                SetToolTip(e);
            }
            if (e.PropertyName.Equals("WH"))
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerCellWH") as Style;
                SetToolTip(e);
            }
            if (e.PropertyName.Equals("AH"))
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerCellAH") as Style;
                SetToolTip(e);
            }
            if (e.PropertyName.Equals("Fault"))
            {
                e.Column.CellStyle = (sender as DataGrid).FindResource("ColorPickerCellFault") as Style;
                SetToolTip(e);
            }
            // Only the editing text box is limited to 15 characters. The cast expects the
            // generated Name column to be a DataGridTextColumn, which the grid produces for a
            // string property.
            if (e.PropertyName.Equals("Name"))
            {
                Style MaxLenght = new Style(typeof(TextBox));
                MaxLenght.Setters.Add(new Setter(TextBox.MaxLengthProperty, 15));
                (e.Column as DataGridTextColumn).EditingElementStyle = MaxLenght;
            }
            // The Mx0 to Mx7 columns share cbMxValues and store its uint keys. If MxItems.xml was
            // unreadable, their lists are empty.
            if (e.PropertyName == "Mx0")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbMxValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Mx0");
                e.Column.Header = " Mx0 ";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightGreen)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "Mx1")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbMxValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Mx1");
                e.Column.Header = " Mx1 ";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightGreen)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "Mx2")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbMxValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Mx2");
                e.Column.Header = " Mx2 ";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightGreen)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "Mx3")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbMxValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Mx3");
                e.Column.Header = " Mx3 ";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightGreen)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "Mx4")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbMxValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Mx4");
                e.Column.Header = " Mx4 ";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightGreen)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "Mx5")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbMxValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Mx5");
                e.Column.Header = " Mx5 ";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightGreen)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "Mx6")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbMxValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Mx6");
                e.Column.Header = " Mx6 ";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightGreen)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            if (e.PropertyName == "Mx7")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbMxValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("Mx7");
                e.Column.Header = " Mx7 ";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightGreen)));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                SetToolTip(e);
            }
            // The EventSetter attaches PriorityComboSelectionChanged to each cell. The combobox's
            // SelectionChanged bubbles up to the cell, so the handler receives the cell as sender
            // and the ComboBox as e.Source.
            if (e.PropertyName == "PriorA")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                // PriorA uses the shared priorityLabels from GalvozaAppServices, so label changes made
                // by UpdatePriorityList appear in every grid bound to it.
                comboBoxColumn.ItemsSource = GalvozaAppServices.priorityLabels;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("PriorA");
                e.Column.Header = "PriorA";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                e.Column.CellStyle.Setters.Add(new EventSetter(ComboBox.SelectionChangedEvent, new SelectionChangedEventHandler(PriorityComboSelectionChanged)));
                SetToolTip(e);
            }
            // SrcFault1 and SrcFault2 use cbSrcFaultValues, where 0 is "OFF" and 1 is "MIN-MAX"
            // when both were inserted, with data names from 2 on.
            if (e.PropertyName == "SrcFault1")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSrcFaultValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("SrcFault1");
                e.Column.Header = "SrcFault1";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "OpFault1")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbOpAlertValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpFault1");
                e.Column.Header = "OpFault1";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "SrcFault2")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSrcFaultValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("SrcFault2");
                e.Column.Header = "SrcFault2";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            if (e.PropertyName == "OpFault2")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbOpAlertValues;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("OpFault2");
                e.Column.Header = "OpFault2";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
            // ExtColor reuses the data name list of SrcAlert, so it stores a position in
            // ListeData.
            if (e.PropertyName == "ExtColor")
            {
                AutoCommitComboBoxColumn comboBoxColumn = new AutoCommitComboBoxColumn();
                e.Column = comboBoxColumn;
                comboBoxColumn.ItemsSource = cbSrcAlertVals;
                comboBoxColumn.DisplayMemberPath = "Value";
                comboBoxColumn.SelectedValuePath = "Key";
                comboBoxColumn.SelectedValueBinding = new Binding("ExtColor");
                e.Column.Header = "ExtColor";
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                SetToolTip(e);
            }
        }

        /// <summary>
        /// Adds a header tooltip to the column, taken from an application string resource keyed by
        /// the property name and shown through an IsMouseOver trigger.
        /// </summary>
        private void SetToolTip(DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == "Value")
                return;
            // These names are cancelled columns, so no tooltip is built for them; "Error" is
            // skipped as well.
            if (e.PropertyName == "BGColor" || e.PropertyName == "ALColor" || e.PropertyName == "WLColor" || e.PropertyName == "NColor" || e.PropertyName == "WHColor" || e.PropertyName == "AHColor" || e.PropertyName == "Error")
                return;
            Style headerStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            Trigger mouseOverTrigger = new Trigger();
            mouseOverTrigger.Property = UIElement.IsMouseOverProperty;
            mouseOverTrigger.Value = true;
            Setter toolTipSetter = new Setter();
            toolTipSetter.Property = FrameworkElement.ToolTipProperty;
            // Every other property needs such a resource. The resource indexer returns null for a
            // missing key, and ToString then throws out of the column generation handler.
            toolTipSetter.Value = Application.Current.Resources[e.PropertyName].ToString();
            mouseOverTrigger.Setters.Add(toolTipSetter);
            headerStyle.Triggers.Add(mouseOverTrigger);
            e.Column.HeaderStyle = headerStyle;
        }
        #endregion

        #region Combobox priority Functions
        /// <summary>
        /// Handles a priority choice in a PriorA cell. A choice at index 0 only refreshes the
        /// labels. A choice already used by a diagnostic asks whether to overwrite it: No restores
        /// the previous selection, Yes leaves the diagnostic to UpdatePriorityList. Otherwise,
        /// other data rows holding the same priority are reset to 0. All exceptions are swallowed.
        /// </summary>
        private void PriorityComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Before the grid has loaded, every event is ignored. After loading, an ignored
                // event also clears the flag, so exactly one event is dropped after each
                // programmatic change that set it.
                if (isCancelled)
                {
                    if (IsLoaded)
                    {
                        isCancelled = false;
                    }
                    return;
                }
                // Index 0 is the first entry of priorityLabels. Choosing it changes no other row;
                // it only reruns UpdatePriorityList.
                if ((e.Source as ComboBox).SelectedIndex == 0)
                {
                    UpdatePriorityList();
                    return;
                }
                // The selected index is compared with diagnostic priorities as if it were a
                // priority number. This holds only while the priorityLabels entries are laid out so
                // that position and key agree.
                if ((_sender as MainWindow)._document.Config.ListeDiagTable.ListeDiagTable.Any(x => x.Priority == (e.Source as ComboBox).SelectedIndex))
                {
                    if (MessageBox.Show("This priority is already used in diagnostics, do you want to overwrite it ?", " Priority Conflict", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        isCancelled = true;
                        // Sets SelectedIndex back to the Key of the item in the selection box,
                        // with isCancelled set so the SelectionChanged raised by that assignment
                        // is ignored. The AddedItems entry is then overwritten with the removed
                        // one, and the event is marked handled so it stops bubbling.
                        int shownKey = (int)((dynamic)(e.Source as ComboBox).SelectionBoxItem).Key;
                        (e.Source as ComboBox).SelectedIndex = shownKey;
                        e.AddedItems[0] = e.RemovedItems[0];
                        e.Handled = true;
                        return;
                    }
                    else
                    {
                        // The diagnostic is not changed here. Clearing its priority is left to
                        // UpdatePriorityList, which sets Priority to 0 on a diagnostic sharing a
                        // data row's PriorA.
                        isCancelled = false;
                        // lastDataUpdated and lastindexUpdated let UpdatePriorityList clear any
                        // older priorityLabels label that still mentions this row's name, apart from
                        // the slot just chosen.
                        lastDataUpdated = ((sender as DataGridCell).DataContext as GalvozaDataVals).Name;
                        lastindexUpdated = (e.Source as ComboBox).SelectedIndex;
                        UpdatePriorityList();
                        DgDataTable.BeginEdit();
                        return;
                    }
                }
                else
                {
                    // Other data rows holding the chosen priority lose it: with RPM at PriorA 4,
                    // choosing the entry at index 4 for SPD sets RPM's PriorA to 0. Rows that
                    // share the edited row's Name keep theirs. The edited row is found through the
                    // DataGridCellsPanel that is the visual parent of the cell.
                    if ((_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Any(x => x.PriorA == (e.Source as ComboBox).SelectedIndex))
                    {
                        DependencyObject cur = VisualTreeHelper.GetParent((DataGridCell)(e.Source as ComboBox).Parent);
                        // Set while the other rows are reset, so if that reset raises
                        // SelectionChanged on another combobox, the first such event is ignored.
                        // It is cleared again once the loop ends.
                        isCancelled = true;
                        GalvozaDataVals cdv = ((DataGridCellsPanel)cur).DataContext as GalvozaDataVals;
                        foreach (GalvozaDataVals dv in (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Where(x => x.PriorA == (e.Source as ComboBox).SelectedIndex))
                        {
                            if (dv.Name != cdv.Name)
                                dv.PriorA = 0;
                        }
                    }
                    isCancelled = false;
                    lastDataUpdated = ((sender as DataGridCell).DataContext as GalvozaDataVals).Name;
                    lastindexUpdated = (e.Source as ComboBox).SelectedIndex;
                    UpdatePriorityList();
                    DgDataTable.BeginEdit();
                    return;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Color Update
        public void UpdateColor()
        {
            // Clearing before reassigning forces a full rebuild even though it is the same
            // collection, the table shown (ListeDataTable, or the RTCM table in RTCM mode).
            System.Collections.IEnumerable shownTable = DgDataTable.ItemsSource;
            DgDataTable.ItemsSource = null;
            DgDataTable.ItemsSource = shownTable;
        }
        #endregion

        #region MetroWindow Closing
        /// <summary>
        /// Moves the current cell to column 2 of the first row to end an edit in progress; a
        /// failure there, such as an empty grid, is ignored. Then, per mode, it checks for
        /// duplicate names, removes rows with an empty Name, serializes to
        /// GalvozaPath.PATH_CONFIGS_DATA and passes the names to canDataInfos.setListeData.
        /// </summary>
        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Columns[2] is the third column in the Columns collection, whatever its
                // DisplayIndex.
                DgDataTable.CurrentCell = new DataGridCellInfo(DgDataTable.Items[0], DgDataTable.Columns[2]);
                if (!DgDataTable.SelectedCells.Contains(DgDataTable.CurrentCell))
                    DgDataTable.SelectedCells.Add(DgDataTable.CurrentCell);
            }
            catch { }
            if ((_sender as MainWindow)._document.Situation.ecuType.Equals("RTCM"))
            {
                // With no RTCM table added there is nothing to check or save.
                if ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable.Count == 0)
                    return;
                // Only the table shown is checked for duplicates, while empty-named rows are later
                // removed from every RTCM table. With names ["A", "", "B", ""], the empty name is
                // the only duplicate, so the shortcut path saves and returns.
                var duplicates = (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable[currentRTCM].GroupBy(i => i.Name).Where(g => g.Count() > 1).Select(g => g.Key);
                if (duplicates.Count() > 0)
                {
                    // When the empty name is the only one repeated, those rows are removed and
                    // the table is saved right away. A repeated real name is always reported.
                    if (duplicates.Count() == 1 && duplicates.First().Equals(""))
                    {
                        ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable[currentRTCM]).ToList().Where(l => l.Name.Equals("")).All(i => ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable[currentRTCM]).Remove(i));
                        // Committing and then cancelling ends any edit still open before the table
                        // is written.
                        DgDataTable.CommitEdit();
                        DgDataTable.CancelEdit();
                        (_sender as MainWindow)._document.Config.ListeRTCMDataTable.SerializeDataTable(GalvozaPath.PATH_CONFIGS_DATA);
                        // Names from all RTCM tables are joined table by table in dictionary
                        // enumeration order, with no check for a name repeated across tables.
                        List<string> listeRTCMData = new List<string>();
                        foreach (KeyValuePair<int,ObservableCollection<GalvozaDataVals>> rtcmVal in (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable)
                        {
                            foreach(GalvozaDataVals dv in rtcmVal.Value) {
                                listeRTCMData.Add(dv.Name);
                            }
                        }
                        canDataInfos.setListeData(listeRTCMData);
                        return;
                    }
                    else
                    {
                        // Reports only the first non-empty duplicate, and e.Cancel keeps the
                        // window open. The message comes from an async void method that is not
                        // awaited, so the code below still runs: empty-named rows are removed and
                        // the tables are saved while the window stays open.
                        AfficherMessageDonnéeDupliquée(duplicates.First(x => !x.Equals("")).ToString());
                        e.Cancel = true;
                    }
                }
                ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable[currentRTCM]).ToList().Where(l => l.Name.Equals("")).All(i => ((_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable[currentRTCM]).Remove(i));
                try
                {
                    DgDataTable.SelectedCells.Clear();
                    foreach(KeyValuePair<int, ObservableCollection<GalvozaDataVals>> rtcmVal in (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable)
                    {
                        // Walking backwards keeps the remaining indexes valid while RemoveAt
                        // shifts later items.
                        for (int i = rtcmVal.Value.Count - 1; i >= 0; i--)
                        {
                            if (rtcmVal.Value[i].Name.Equals(""))
                                rtcmVal.Value.RemoveAt(i);
                        }
                    }
                    // The row edit is committed before serialization, so the last value typed is
                    // in the table that is written.
                    DgDataTable.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
                    (_sender as MainWindow)._document.Config.ListeRTCMDataTable.SerializeDataTable(GalvozaPath.PATH_CONFIGS_DATA);
                    List<string> listeRTCMData = new List<string>();
                    foreach (KeyValuePair<int, ObservableCollection<GalvozaDataVals>> rtcmVal in (_sender as MainWindow)._document.Config.ListeRTCMDataTable.ListeRTCMDataTable)
                    {
                        foreach (GalvozaDataVals dv in rtcmVal.Value)
                        {
                            listeRTCMData.Add(dv.Name);
                        }
                    }
                    canDataInfos.setListeData(listeRTCMData);
                }
                catch (Exception ex)
                {
                    GalvozaLogger.Log("[DataTableEditor].MetroWindow_Closing() : " + ex.Message);
                    GalvozaLogger.Flush();
                }

            }
            else
            {
                // Same steps for ListeDataTable, with the document's iscrypted flag passed to
                // SerializeDataTable. Names reach canDataInfos in table order.
                var duplicates = (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.GroupBy(i => i.Name).Where(g => g.Count() > 1).Select(g => g.Key);
                if (duplicates.Count() > 0)
                {
                    if (duplicates.Count() == 1 && duplicates.First().Equals(""))
                    {
                        (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.ToList().Where(l => l.Name.Equals("")).All(i => (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Remove(i));
                        DgDataTable.CommitEdit();
                        DgDataTable.CancelEdit();
                        (_sender as MainWindow)._document.Config.ListeDataTable.SerializeDataTable(GalvozaPath.PATH_CONFIGS_DATA, (_sender as MainWindow)._document.Situation.iscrypted);
                        canDataInfos.setListeData((_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList());
                        return;
                    }
                    else
                    {
                        AfficherMessageDonnéeDupliquée(duplicates.First(x => !x.Equals("")).ToString());
                        e.Cancel = true;
                    }
                }
                (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.ToList().Where(l => l.Name.Equals("")).All(i => (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Remove(i));
                try
                {
                    DgDataTable.SelectedCells.Clear();
                    for (int i = (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Count - 1; i >= 0; i--)
                    {
                        if ((_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable[i].Name.Equals(""))
                            (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.RemoveAt(i);
                    }
                    DgDataTable.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
                    (_sender as MainWindow)._document.Config.ListeDataTable.SerializeDataTable(GalvozaPath.PATH_CONFIGS_DATA, (_sender as MainWindow)._document.Situation.iscrypted);
                    canDataInfos.setListeData((_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList());
                }
                catch (Exception ex)
                {
                    GalvozaLogger.Log("[DataTableEditor].MetroWindow_Closing() : " + ex.Message);
                    GalvozaLogger.Flush();
                }
            }
        }
        #endregion

        #region ColorPicker Datatable
        /// <summary>
        /// When the new current cell is in a colour column, the row edit is committed and a modal
        /// XapColor dialog opens for the current row, with the column header naming the colour.
        /// BeginEdit then runs for every cell change. A current cell with no column makes the
        /// header lookup throw, and that exception is swallowed.
        /// </summary>
        private void DgDataTable_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // The match uses header text, so it depends on these headers staying equal to
                // their property names, as DgDataTable_AutoGeneratingColumn leaves them.
                if (new List<string>() { "BG", "AL", "WL", "N", "WH", "AH", "Fault" }.Contains(DgDataTable.CurrentCell.Column.Header.ToString()))
                {
                    DgDataTable.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
                    XapColor xColor = new XapColor((GalvozaDataVals)DgDataTable.CurrentItem, null, this, DgDataTable.CurrentCell.Column.Header.ToString());
                    xColor.ShowDialog();
                }
                DgDataTable.BeginEdit();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Duplicated
        /// <summary>
        /// Shows the DuplicateDataText resource followed by the name in quotes. As an async void
        /// method it returns to its caller at the first await, so the caller goes on before the
        /// user answers.
        /// </summary>
        private async void AfficherMessageDonnéeDupliquée(string dataParam)
        {
            try
            {
                MetroDialogSettings mds = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "Ok"
                };

                MessageDialogResult result = await this.ShowMessageAsync(Application.Current.Resources["DuplicateDataText"].ToString() + "\"" + dataParam + "\"", "", MessageDialogStyle.Affirmative, mds);
                // Both outcomes of the dialog end the method; the result check changes nothing.
                if (result == MessageDialogResult.Affirmative)
                {
                    return;
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region Datatable Rights Clic
        /// <summary>
        /// Builds a new context menu on each right press with Copy, Delete and a paste entry
        /// labelled by CreateNewText, opens it, and then looks up the row under the pointer. If the
        /// pointer is over no row, the menu still opens, but Delete and paste get no handler.
        /// </summary>
        private void DgDataTable_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var contextmenu = new ContextMenu();
                var copy = new MenuItem();
                copy.Header = Application.Current.Resources["CopyText"].ToString();
                contextmenu.Items.Add(copy);
                contextmenu.PlacementTarget = (sender as Button);
                var delete = new MenuItem();
                delete.Header = Application.Current.Resources["DeleteText"].ToString();
                var paste = new MenuItem();
                paste.Header = Application.Current.Resources["CreateNewText"].ToString();
                // The paste entry is enabled only when a row was copied by an earlier right click,
                // because the row under the pointer is recorded after this check.
                if (CopiedData == null)
                {
                    paste.IsEnabled = false;
                }
                else
                {
                    paste.IsEnabled = true;
                }
                contextmenu.Items.Add(delete);
                contextmenu.Items.Add(paste);
                contextmenu.IsOpen = true;
                rowIndex = GetCurrentRowIndex(e.GetPosition);
                if (rowIndex < 0)
                    return;
                // The row under the pointer is the target of Delete. It is kept as the copied row
                // only when nothing is copied yet; a row copied earlier stays the source of Paste
                // until Delete or Paste clears it.
                SelectedData = DgDataTable.Items[rowIndex] as GalvozaDataVals;
                if (CopiedData == null)
                {
                    CopiedData = DgDataTable.Items[rowIndex] as GalvozaDataVals;
                }
                // The handlers go on this menu's own items, which are never reused, so handlers do
                // not pile up across right clicks.
                delete.Click += SupprimerLigne;
                paste.Click += CollerNouveau;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Removes the row recorded by the last right click from the table the grid shows, if that
        /// row is still there. In non-RTCM mode the removal raises CollectionChanged, so
        /// UpdatePriorityList runs.
        /// </summary>
        private void SupprimerLigne(object sender, RoutedEventArgs e)
        {
            if (SelectedData == null)
                return;
            // Delete and paste act on the table shown: ListeDataTable, or the RTCM table in RTCM
            // mode.
            if ((DgDataTable.ItemsSource as ObservableCollection<GalvozaDataVals>).Contains(SelectedData))
            {
                (DgDataTable.ItemsSource as ObservableCollection<GalvozaDataVals>).Remove(SelectedData);
            }
            // Clearing it makes the next right click take the row under the pointer as the copy
            // source again.
            CopiedData = null;
        }

        /// <summary>
        /// Appends a copy of CopiedData to the shown table, made with its copy constructor and
        /// named with "_Copy" added: "RPM" gives "RPM_Copy". The 15-character limit applies only in
        /// the editing box, so the new name can be longer. A second paste from "RPM" gives another
        /// "RPM_Copy", which the duplicate check on closing reports.
        /// </summary>
        private void CollerNouveau(object sender, RoutedEventArgs e)
        {
            if (CopiedData == null)
                return;
            GalvozaDataVals newData = new GalvozaDataVals(CopiedData);
            newData.Name = newData.Name + "_Copy";
            (DgDataTable.ItemsSource as ObservableCollection<GalvozaDataVals>).Add(newData);
            CopiedData = null;
        }
        #endregion

        #region Datable RAZ Methods
        /// <summary>
        /// Asks for confirmation and clears ListeDataTable only on the affirmative answer. RTCM
        /// tables are not touched, even in RTCM mode. The Clear raises CollectionChanged, so
        /// UpdatePriorityList runs.
        /// </summary>
        private async void RAZDatas()
        {
            MetroDialogSettings mds = new MetroDialogSettings()
            {
                AffirmativeButtonText = Application.Current.Resources["YesText"].ToString(),
                NegativeButtonText = Application.Current.Resources["NoText"].ToString()
            };

            MessageDialogResult result = await this.ShowMessageAsync(Application.Current.Resources["RAZConfirmationText"].ToString(), "", MessageDialogStyle.AffirmativeAndNegative, mds);
            // Any result other than Negative reaches the inner check, but only Affirmative clears;
            // a dialog closed some other way does nothing.
            if (result != MessageDialogResult.Negative)
            {
                if (result == MessageDialogResult.Affirmative)
                {
                    (_sender as MainWindow)._document.Config.ListeDataTable.ListeDataTable.Clear();
                }
            }
        }
        #endregion

        #region Datatable Erase data
        private void EraseData_Click(object sender, RoutedEventArgs e)
        {
            // RAZDatas is async void, so this handler returns before the user answers.
            RAZDatas();
        }
        #endregion

        #region Datatable Functions
        /// <summary>
        /// Moves the Name column to the first display position once generation ends. FirstOrDefault
        /// returns null when there is no Name column, and the next line then throws.
        /// </summary>
        private void DgDataTable_AutoGeneratedColumns(object sender, EventArgs e)
        {
            DataGridColumn nameCol = DgDataTable.Columns.FirstOrDefault(x => x.Header.ToString() == "Name");
            nameCol.DisplayIndex = 0;
        }

        /// <summary>
        /// On Enter, rowIndex is set from the current item. If the first selected cell shows a
        /// TextBox with empty text, the key is marked handled, so Enter does nothing there. If that
        /// lookup throws, for example when the cell content is not a TextBox or no cell is
        /// selected, the current cell moves to column 2 of that row and is selected.
        /// </summary>
        private void MetroWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                rowIndex = DgDataTable.Items.IndexOf(DgDataTable.CurrentItem);
                try
                {
                    if (rowIndex < 0)
                        return;
                    if ((DgDataTable.SelectedCells[0].Column.GetCellContent(DgDataTable.SelectedItem) as TextBox).Text.Equals(""))
                        e.Handled = true;
                }
                catch (Exception ex)
                {
                    DgDataTable.CurrentCell = new DataGridCellInfo(DgDataTable.Items[rowIndex], DgDataTable.Columns[2]);
                    if (!DgDataTable.SelectedCells.Contains(DgDataTable.CurrentCell))
                        DgDataTable.SelectedCells.Add(DgDataTable.CurrentCell);
                }
            }
        }

        /// <summary>
        /// Checks an edited Name against letters, digits and underscore, with at least one
        /// character: "RPM_2" passes, while "RPM 2" and "" fail. On a failure the text box gets
        /// focus again, and e.Cancel is not set.
        /// </summary>
        private void DgDataTable_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditingElement.GetType() == typeof(TextBox) && e.Column.Header.ToString().Equals("Name"))
            {
                if (!Regex.IsMatch((e.EditingElement as TextBox).Text, @"^[a-zA-Z0-9_]+$"))
                {
                    (e.EditingElement as TextBox).Focus();
                }
            }
        }

        /// <summary>
        /// Every column except Name accepts only numeric keys; other keys are marked handled.
        /// Delete, Back, Decimal, Subtract and the numpad digits pass in every case. Top-row digits
        /// and OemPeriod pass when the code treats the top row as giving digits: in fr-FR, when
        /// exactly one of Caps Lock and Shift is active.
        /// </summary>
        private void DgDataTable_KeyDown(object sender, KeyEventArgs e)
        {
            if (!DgDataTable.CurrentCell.Column.Header.ToString().Equals("Name"))
            {
                Boolean CAPSLOCK = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock);
                if (System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture.Name.Equals("fr-FR"))
                {
                    if (CAPSLOCK)
                    {
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            // Caps Lock and Shift are both active here, which the code treats like
                            // neither in fr-FR: top-row digits are refused and D6 is let through
                            // instead.
                            if (e.Key != Key.Decimal && e.Key != Key.Subtract && e.Key != Key.D6 && e.Key != Key.Delete && e.Key != Key.Back && !(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                        else
                        {
                            if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Decimal && e.Key != Key.Subtract && e.Key != Key.Delete && e.Key != Key.Back && !(e.Key >= Key.D0 && e.Key <= Key.D9) && !(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            // Pressing Shift itself arrives as a KeyDown and is let through.
                            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                            {
                                return;
                            }
                            if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Decimal && e.Key != Key.Subtract && e.Key != Key.Delete && e.Key != Key.Back && !(e.Key >= Key.D0 && e.Key <= Key.D9) && !(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                        else if (e.Key != Key.Decimal && e.Key != Key.Subtract && e.Key != Key.D6 && e.Key != Key.Delete && e.Key != Key.Back && !(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                }
                else
                {
                    if (CAPSLOCK)
                    {
                        if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Decimal && e.Key != Key.Subtract && e.Key != Key.Delete && e.Key != Key.Back && !(e.Key >= Key.D0 && e.Key <= Key.D9) && !(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    else
                    {
                        // Outside fr-FR the top-row keys give digits without Caps Lock too.
                        if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Decimal && e.Key != Key.Subtract && e.Key != Key.Delete && e.Key != Key.Back && !(e.Key >= Key.D0 && e.Key <= Key.D9) && !(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                        {
                            e.Handled = true;
                        }

                    }
                }
            }
        }

        #endregion

        #region Datatable HelpMenu Click
        /// <summary>
        /// Opens datatable_en.html when LangueSelected is "US" and datatable_fr.html otherwise,
        /// both under documentation in the application base directory. The whole file is read as
        /// text and handed to a non-modal ContextualHelpWindow. A missing file throws, and the base
        /// directory and the message are logged.
        /// </summary>
        private void HelpMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string applicationDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
                string filePath = "";
                if (GalvozaPath.LangueSelected.Equals("US"))
                {
                    filePath = System.IO.Path.Combine(applicationDirectory, @"documentation\doc_en\datatable_en.html");
                }
                else
                {
                    filePath = System.IO.Path.Combine(applicationDirectory, @"documentation\doc_fr\datatable_fr.html");
                }
                // The using block disposes the reader once the text has been passed to the window.
                using (StreamReader sreader = new StreamReader(filePath, false))
                {
                    ContextualHelpWindow cHelpWindow = new ContextualHelpWindow(sreader.ReadToEnd());
                    cHelpWindow.Show();
                }
            }
            catch (Exception ex)
            {
                GalvozaLogger.Log("applicationDirectory : " + System.AppDomain.CurrentDomain.BaseDirectory);
                GalvozaLogger.Log("[MainWindow].HelpMenu_Click() : " + ex.Message);
                GalvozaLogger.Flush();
            }
        }
        #endregion

        #region Datatable Loaded
        /// <summary>
        /// Arms the priority handler, marks the window as loaded for PriorityComboSelectionChanged,
        /// and clears the wait cursor set in the constructor.
        /// </summary>
        private void DgDataTable_Loaded(object sender, RoutedEventArgs e)
        {
            isCancelled = false;
            IsLoaded = true;
            Mouse.OverrideCursor = null;
        }
        #endregion
    }
}
