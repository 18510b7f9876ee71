/*
 * Gives the Xceed PropertyGrid the five source type names as selectable values.
 */
using DashEditor.Model;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Utils
{
    class sourceTypeItemSource : IItemsSource
    {

        public ItemCollection GetValues()
        {
            // Built fresh each call from literals that mirror sourceTypeDatasInfos exactly.
            // Spelling and case must match whatever compares against them.
            ItemCollection items = new ItemCollection();
            items.Add("ACTUAL");
            items.Add("Min");
            items.Add("Max");
            items.Add("Time S0");
            items.Add("Time S4");

            return items;
        }
    }
}
