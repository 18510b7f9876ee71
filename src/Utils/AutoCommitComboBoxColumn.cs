/*
 * Derives a DataGrid combo box column whose editing combo box commits its edit on every selection
 * change. Without this, the new value would wait for the usual DataGrid commit step.
 */
using System.Windows;
using System.Windows.Controls;

namespace DashEditor.Utils
{
    public class AutoCommitComboBoxColumn: DataGridComboBoxColumn
    {
        #region Override methods
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // The base column builds the editing element as a ComboBox, which is why the cast
            // holds.
            var comboBox = (ComboBox)base.GenerateEditingElement(cell, dataItem);
            // A handler is attached each time the cell enters edit mode and a fresh editing
            // element is generated.
            comboBox.SelectionChanged += ComboBox_SelectionChanged;            
            return comboBox;
        }
        #endregion

        public void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            // Commits the binding group the combo box is tied to, so the chosen item is pushed to
            // the bound data item at once.
            comboBox.BindingGroup.CommitEdit();
        }
    }
}
