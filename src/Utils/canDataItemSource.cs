/*
 * Supplies the Xceed PropertyGrid with the current canDataInfos names as selectable values.
 */
using DashEditor.Model;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Utils
{
    class canDataItemSource : IItemsSource
    {

        public ItemCollection GetValues()
        {
            // A new collection is built on every call, so it reflects the list at that moment.
            // Null entries are skipped, and a null list itself would throw in the loop.
            ItemCollection items = new ItemCollection();
            foreach (string SensorData in canDataInfos.ListeData)
            {
                if(SensorData != null)
                    items.Add(SensorData);
            }

            return items;
        }
    }
}
