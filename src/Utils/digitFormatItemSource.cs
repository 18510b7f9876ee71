/*
 * Gives the Xceed PropertyGrid the fixed set of seven digit format names as selectable values.
 */
using DashEditor.Model;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Utils
{
    class digitFormatItemSource : IItemsSource
    {

        public ItemCollection GetValues()
        {
            // Built fresh on each call from literals, independent of digitFormatDatasInfos, so
            // both lists must be kept identical by hand.
            ItemCollection items = new ItemCollection();
            items.Add("NUMBER");
            items.Add("HH:MM:SS");
            items.Add("MM:SS.s");
            items.Add("M:SS.ss");
            items.Add("ASCII");
            items.Add("CHARACTER");
            items.Add("ENUMERATION");
            return items;
        }
    }
}
