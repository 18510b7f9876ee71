/*
 * Gives the Xceed PropertyGrid the three graph type names as selectable values.
 */
using DashEditor.Model;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Utils
{
    class graphTypeItemSource : IItemsSource
    {

        public ItemCollection GetValues()
        {
            // These literals duplicate graphTypeDatasInfos and are built anew on every call, so
            // the two need to change together.
            ItemCollection items = new ItemCollection();
            items.Add("Horizontal");
            items.Add("Vertical");
            items.Add("Curve");
            return items;
        }
    }
}
