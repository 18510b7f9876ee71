/*
 * Gives the Xceed PropertyGrid a fixed choice of sizes from 1 to 11.
 */
using DashEditor.Model;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Utils
{
    class fontSizesItemSource : IItemsSource
    {

        public ItemCollection GetValues()
        {
            // Unlike the other item sources, the values are boxed int rather than string. The
            // property this feeds should therefore be numeric for the selected value to match.
            ItemCollection items = new ItemCollection();
            items.Add(1);
            items.Add(2);
            items.Add(3);
            items.Add(4);
            items.Add(5);
            items.Add(6);
            items.Add(7);
            items.Add(8);
            items.Add(9);
            items.Add(10);
            items.Add(11);

            return items;
        }
    }
}
