/*
 * Holds the shared list of font size strings, which callers replace wholesale through the setter.
 */
using DashEditor.Model;
using System.Collections.Generic;

namespace DashEditor.Utils
{
    public static class FontSizesInfos
    {
        public static List<string> ListeSizes = new List<string>();

        public static void setListeSizes(List<string> ListeSizesParam)
        {
            // Clearing first also empties the previous list object for anyone still holding it.
            // The field then points at the caller's list itself, not a copy.
            ListeSizes.Clear();
            ListeSizes = ListeSizesParam;
        }
    }
}
