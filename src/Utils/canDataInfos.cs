/*
 * Holds the shared list of data names that canDataItemSource exposes, replaced wholesale through
 * the setter.
 */
using DashEditor.Model;
using System.Collections.Generic;

namespace DashEditor.Utils
{
    public static class canDataInfos
    {
        public static List<string> ListeData = new List<string>();
        
        public static void setListeData(List<string> ListeDataParam)
        {
            // The previous list is emptied in place, then the field is made to refer to the
            // caller's list rather than a copy.
            ListeData.Clear();
            ListeData = ListeDataParam;
        }
    }
}
