/*
 * Edits the CAN configuration's options: the form binds to CanConfig through DataContext, and
 * three grids show its gear, value-binding and action lists. Channel choices map a position in the
 * data-name list, where "OFF" is inserted first if missing, to the name, so a channel combo stores
 * that position as the Channel value. The gear and value-binding grids stop taking new rows past
 * set counts. Closing commits pending edits and serializes the CAN configuration to the
 * configuration's XML file. A key filter limits a text box to digits, a period and editing keys,
 * depending on keyboard layout and Caps Lock.
 */
namespace DashEditor.Views.Windows
{
    using DashEditor.Model;
    using DashEditor.Utils;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Resources;
    using MahApps.Metro.Controls;

    /// <summary>
    /// Logique d'interaction pour OptionsEditor.xaml
    /// </summary>
    public partial class OptionsEditor : MetroWindow
    {

        private Document _document;

        /// <summary>
        /// All three map a UInt16 key to the text shown. Combos display Value and store Key, so the
        /// bound property receives the number.
        /// </summary>
        private Dictionary<UInt16, string> cbSrcAlertVals = new Dictionary<UInt16, string>();
        private Dictionary<UInt16, string> cbSrcValueVals = new Dictionary<UInt16, string>();
        private Dictionary<UInt16, string> cbActivationVals = new Dictionary<UInt16, string>();

        /// <summary>
        /// Data value names, with "OFF" first when the table has none, which shifts every other
        /// name's key up by one.
        /// </summary>
        private List<string> ListeData = new List<string>();

        /// <summary>
        /// Limits for the gear and value-binding grids; the row handlers turn off adding when the
        /// count reaches the limit plus one.
        /// </summary>
        private int maxGears = 10;
        private int maxValuesBinding = 5;

        public OptionsEditor(Document DocParam)
        {
            this.InitializeComponent();

            
            this._document = DocParam;

            // The form's plain fields bind to CanConfig, while the grids get their lists
            // explicitly.
            this.DataContext = this._document.Config.CanConfiguration.CanConfig;

            this.DgGears.ItemsSource = _document.Config.CanConfiguration.CanConfig.ListeGears;
            this.DgValuesBinding.ItemsSource = _document.Config.CanConfiguration.CanConfig.ListeBindValues;
            this.DgActionsBinding.ItemsSource = _document.Config.CanConfiguration.CanConfig.ListeActions;


            // With names [A, B] the list becomes [OFF, A, B], so A is keyed 1. An "OFF" already
            // present keeps its own position.
            this.ListeData = this._document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList(); //retourne la liste des noms des GalvozaDataVals

            if ( ListeData.Find(x => x == "OFF")== null )
            {
                this.ListeData.Insert(0, "OFF");
            }

            foreach (var ListElem in this.ListeData)
            {
                try
                {
                    // IndexOf returns the first match, so a repeated name produces a repeated key;
                    // Add then throws, and the entry is logged and skipped.
                    this.cbSrcAlertVals.Add((ushort)this.ListeData.IndexOf(ListElem), ListElem);
                    this.cbSrcValueVals.Add((ushort)this.ListeData.IndexOf(ListElem), ListElem);
                }
                catch (Exception e)
                {
                    GalvozaLogger.Log("[OptionsEditor].OptionsEditor() : " + e.Message);
                    continue;
                }
            }

            #region PageConfigCAN/UsefulOptions

            // The trigger and diagnostic display sources share the alert dictionary; the two
            // ON/OFF combos share cbActivationVals.
            this.cbTrigChannel.ItemsSource = cbSrcAlertVals;
            this.cbTrigChannel.DisplayMemberPath = "Value";
            this.cbTrigChannel.SelectedValuePath = "Key";

            this.cbDiagDispSrc.ItemsSource = cbSrcAlertVals;
            this.cbDiagDispSrc.DisplayMemberPath = "Value";
            this.cbDiagDispSrc.SelectedValuePath = "Key";

            this.cbActivationVals.Add(0, "OFF");
            this.cbActivationVals.Add(1, "ON");

            this.cbSTAct.ItemsSource = cbActivationVals;
            this.cbSTAct.DisplayMemberPath = "Value";
            this.cbSTAct.SelectedValuePath = "Key";

            this.cbDiagGALVOZA.ItemsSource = cbActivationVals;
            this.cbDiagGALVOZA.DisplayMemberPath = "Value";
            this.cbDiagGALVOZA.SelectedValuePath = "Key";

            #endregion

            // A configuration loaded with more than maxGears items cannot get more rows.
            if (this.DgGears.Items.Count > this.maxGears) { this.DgGears.CanUserAddRows = false; }
        }

        #region handlers

        private void DgGears_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers show the zero-based row index.
            e.Row.Header = e.Row.GetIndex().ToString();

            IEditableCollectionView items = this.DgGears.Items;

            // When a new row raises the count to maxGears + 1, it is committed and adding is
            // switched off, so no further placeholder row appears.
            if (this.DgGears.Items.Count == this.maxGears + 1 && items.IsAddingNew)
            {
                items.CommitNew();
                this.DgGears.CanUserAddRows = false;
            }
        }

        private void DgGears_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The byte form is not shown; cancelling drops the column.
            if (e.PropertyName == "ValueBytes")
            {
                e.Column.Visibility = Visibility.Collapsed;
                e.Cancel = true;
            }

            // Display becomes a combo limited to the listed gear characters, bound to the row's
            // Display property.
            if (e.PropertyName == "Display")
            {
                AutoCommitComboBoxColumn comboGalvoza = new AutoCommitComboBoxColumn();

                e.Column = comboGalvoza; //column type change
                comboGalvoza.ItemsSource = new List<char> { 'R', 'N', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'P', 'H', 'L' };
                comboGalvoza.SelectedValueBinding = new Binding("Display");
                e.Column.Header = Application.Current.Resources["DisplayText"].ToString();
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            }


        }

        /// <summary>
        /// Same cap as the gear grid, with maxValuesBinding.
        /// </summary>
        private void DgValuesBinding_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            IEditableCollectionView items = this.DgValuesBinding.Items;
           
            if (this.DgValuesBinding.Items.Count == this.maxValuesBinding + 1 && items.IsAddingNew)
            {
                items.CommitNew();
                this.DgValuesBinding.CanUserAddRows = false;
            }
        }

        private void DgValuesBinding_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Without a data table, every column keeps its generated form.
            if (_document.Config.ListeDataTable.ListeDataTable == null)
                return;


            List<string> ListeData = this._document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();

            if (ListeData.Find(x => x == "OFF") == null)
            {
                ListeData.Add("OFF");
            }

            // The byte form is hidden and the ID cannot be edited.
            if (e.PropertyName == "BindIDBytes")
            {
                e.Column.Visibility = Visibility.Collapsed;
                e.Cancel = true;
            }
            if (e.PropertyName == "BindId")
            {
                e.Column.IsReadOnly = true;
            }
            if (e.PropertyName == "Channel")
            {
                AutoCommitComboBoxColumn comboGalvoza = new AutoCommitComboBoxColumn();

                e.Column = comboGalvoza; //column type change
                // Uses the same dictionary as the constructor, so Channel stores the name's key
                // and "OFF" is 0 when it was inserted.
                comboGalvoza.ItemsSource = this.cbSrcValueVals;
                comboGalvoza.DisplayMemberPath = "Value";
                comboGalvoza.SelectedValuePath = "Key";

                comboGalvoza.SelectedValueBinding = new Binding("Channel");
                e.Column.Header = Application.Current.Resources["ChannelText"].ToString();
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            }
        }

        /// <summary>
        /// The current cell goes into edit mode as soon as it becomes current, so its editor opens
        /// without a second click.
        /// </summary>
        private void DgActions_CurrentCellChanged(object sender, EventArgs e)
        {
            DgActionsBinding.BeginEdit();

        }

        private void DgActions_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (_document.Config.CanConfiguration.CanConfig.ListeActions == null)
                return;


            List<string> ListeData = this._document.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();

            if (ListeData.Find(x => x == "OFF") == null)
            {
                ListeData.Add("OFF");
            }

            // Action names are fixed; only their channel can be changed.
            if (e.PropertyName == "Name")
            {
                e.Column.IsReadOnly = true;
            }
            if (e.PropertyName == "Channel")
            {
                AutoCommitComboBoxColumn comboGalvoza = new AutoCommitComboBoxColumn();

                e.Column = comboGalvoza; //column type change
                comboGalvoza.ItemsSource = this.cbSrcValueVals;
                comboGalvoza.DisplayMemberPath = "Value";
                comboGalvoza.SelectedValuePath = "Key";

                comboGalvoza.SelectedValueBinding = new Binding("Channel");
                e.Column.Header = Application.Current.Resources["ChannelText"].ToString();
                e.Column.CellStyle = new Style(typeof(DataGridCell));
                e.Column.CellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            }
        }

        /// <summary>
        /// Runs on every close, so edits are saved without a separate save button.
        /// </summary>
        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            // A text box still being edited has not handed its value to the binding yet.
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            // Clearing the selection and committing the row make the grids push pending cell edits
            // to their lists before serialization.
            this.DgGears.SelectedCells.Clear();
            this.DgGears.CommitEdit(DataGridEditingUnit.Row, true);

            this.DgValuesBinding.SelectedCells.Clear();
            this.DgValuesBinding.CommitEdit(DataGridEditingUnit.Row, true);

            // The file is <configs>\<name>\<name>.xml, the same path the USB export copies for an
            // unencrypted configuration; the situation's encryption flag is passed on.
            string curPath = Utils.GalvozaPath.PATH_CONFIGS + _document.Config._configName + "\\" + _document.Config._configName + ".xml";
            this._document.Config.CanConfiguration.SerializeCanConfiguration(curPath, _document.Situation.iscrypted);
        }

        /// <summary>
        /// Same edit-on-focus behaviour as the actions grid.
        /// </summary>
        private void DgGears_CurrentCellChanged(object sender, EventArgs e)
        {
            this.DgGears.BeginEdit();

        }

        private void DgValuesBinding_CurrentCellChanged(object sender, EventArgs e)
        {
            this.DgValuesBinding.BeginEdit();
        }

        #endregion

        /// <summary>
        /// Blocks a key by setting Handled. Allowed keys are Delete, Backspace, Left and Right, the
        /// keypad digits, and, in some branches, the top-row digits, the period and Shift. The
        /// checks rely on D0..D9 and NumPad0..NumPad9 being consecutive in the Key enumeration.
        /// </summary>
        private void tbSTLapStart_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool capsLock = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock);

            // Language for special chars
            if (System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture.Name.Equals("fr-FR"))
            {
                // With the French layout, top-row digits and the period are accepted only when
                // exactly one of Caps Lock and Shift is active; in the other two cases only keypad
                // digits and editing keys pass.
                if (capsLock)
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                        {
                            if (e.Key != Key.Delete && e.Key != Key.Back && e.Key != Key.Left && e.Key != Key.Right)
                            {
                                e.Handled = true; return;
                            }
                        }
                    }
                    else
                    {
                        if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back && (e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.Left && e.Key != Key.Right)
                        {
                            e.Handled = true; return;
                        }
                    }
                }
                else
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        // The Shift key itself is let through so that it still reaches the box as
                        // a modifier.
                        if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                        {
                            return;
                        }
                        if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back && (e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.Left && e.Key != Key.Right)
                        {
                            e.Handled = true; return;
                        }
                    }
                    else
                    {
                        if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                        {
                            if (e.Key != Key.Delete && e.Key != Key.Back && e.Key != Key.Left && e.Key != Key.Right)
                            {
                                e.Handled = true; return;
                            }
                        }
                    }
                }
            }
            else
            {
                // On other layouts the top-row digits and the period are accepted with Caps Lock on
                // or off, as are the keypad and editing keys.
                if (capsLock)
                {
                    if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back && (e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.Left && e.Key != Key.Right)
                    {
                        e.Handled = true; return;
                    }
                }
                else
                {
                    // This is the last check, so no return is needed after blocking the key.
                    if (e.Key != Key.OemPeriod && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Delete && e.Key != Key.Back && (e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.Left && e.Key != Key.Right)
                    {
                        e.Handled = true;
                    }


                }
            }
        }

    }
}
