/*
 * Fills a shared list with the three graph type names offered as choices.
 */
using System.Collections.Generic;

namespace DashEditor.Utils
{
    public static class graphTypeDatasInfos
    {
        public static List<string> ListegraphTypeDatas = new List<string>();

        public static void setListeType()
        {
            // The list is cleared before adding, so any number of calls leaves the same three
            // entries in this order.
            ListegraphTypeDatas.Clear();
            ListegraphTypeDatas.Add("Horizontal");
            ListegraphTypeDatas.Add("Vertical");
            ListegraphTypeDatas.Add("Curve");
        }
    }
}
