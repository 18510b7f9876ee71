using System;
using System.Windows.Controls;
using DashEditor.Model;
using DashEditor.Utils;
using MahApps.Metro.Controls;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Diagnostics table editor, opened from the Tables menu. Rows are edited
    /// in the grid and the table is saved to GalvozaPath.PATH_CONFIGS_DIAGS
    /// when the window closes.
    /// </summary>
    public partial class DiagTableEditor : MetroWindow
    {
        private object _sender;

        public DiagTableEditor(object senderParam)
        {
            InitializeComponent();

            _sender = senderParam;

            DgDiagTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeDiagTable.ListeDiagTable;
        }

        private void DgDiagTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers are 1-based, so the first row shows "1".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        /// <summary>
        /// The BackColor and TextColor cells open the colour dialog on the row ("BC" and "TC"), as
        /// the colour cells of the data table do. Other cells start editing at once.
        /// </summary>
        private void DgDiagTable_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                string column = DgDiagTable.CurrentCell.Column.Header.ToString();
                if (column.Equals("BackColor") || column.Equals("TextColor"))
                {
                    DgDiagTable.CommitEdit(DataGridEditingUnit.Row, true);
                    XapColor colorWin = new XapColor(DgDiagTable.CurrentItem as GalvozaDiagVals, null, null, this, column.Equals("BackColor") ? "BC" : "TC");
                    colorWin.ShowDialog();
                }
                else
                {
                    DgDiagTable.BeginEdit();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called by XapColor on OK: setting the source to null and back makes the grid show the
        /// colour just chosen.
        /// </summary>
        public void UpdateColor()
        {
            DgDiagTable.ItemsSource = null;
            DgDiagTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeDiagTable.ListeDiagTable;
        }

        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The pending edit is committed first so that the last cell typed into is saved.
            DgDiagTable.CommitEdit(DataGridEditingUnit.Row, true);
            (_sender as MainWindow)._document.Config.ListeDiagTable.SerializeDiagTable(GalvozaPath.PATH_CONFIGS_DIAGS);
        }
    }
}
