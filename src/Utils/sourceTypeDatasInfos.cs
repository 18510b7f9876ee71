/*
 * Fills a shared list with the five value source types offered as choices.
 */
using System.Collections.Generic;

namespace DashEditor.Utils
{
    public static class sourceTypeDatasInfos
    {
        public static List<string> ListeSourcesTypes = new List<string>();

        public static void setListeSourcesTypes()
        {
            // Clearing first keeps repeated calls to exactly five entries. The strings are
            // case-sensitive: "ACTUAL" is upper case, while "Min" and "Max" are not.
            ListeSourcesTypes.Clear();
            ListeSourcesTypes.Add("ACTUAL");
            ListeSourcesTypes.Add("Min");
            ListeSourcesTypes.Add("Max");
            ListeSourcesTypes.Add("Time S0");
            ListeSourcesTypes.Add("Time S4");
        }
    }
}
