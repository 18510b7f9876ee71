using System;
using System.Windows.Controls;
using DashEditor.Utils;
using MahApps.Metro.Controls;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Enumeration table editor, opened from the Tables menu. Rows are edited
    /// in the grid and the table is saved to GalvozaPath.PATH_CONFIGS_ENUMERATIONS
    /// when the window closes.
    /// </summary>
    public partial class EnumerationTableEditor : MetroWindow
    {
        private object _sender;

        public EnumerationTableEditor(object senderParam)
        {
            InitializeComponent();

            _sender = senderParam;

            DgEnumerationTable.ItemsSource = (_sender as MainWindow)._document.Config.ListeEnumerationTable.ListeEnumerationTable;
        }

        private void DgEnumerationTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers are 1-based, so the first row shows "1".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The pending edit is committed first so that the last cell typed into is saved.
            DgEnumerationTable.CommitEdit(DataGridEditingUnit.Row, true);
            (_sender as MainWindow)._document.Config.ListeEnumerationTable.SerializeEnumerationTable(GalvozaPath.PATH_CONFIGS_ENUMERATIONS);
        }
    }
}
