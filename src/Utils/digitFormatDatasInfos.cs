/*
 * Fills a shared list with the seven digit display format names used elsewhere as choices.
 */
using System.Collections.Generic;

namespace DashEditor.Utils
{
    public static class digitFormatDatasInfos
    {
        public static List<string> ListedigitFormatDatas = new List<string>();

        public static void setListeFormat()
        {
            // Clearing first means repeated calls leave exactly seven entries rather than
            // duplicates. The same strings, in the same order, are written separately in
            // digitFormatItemSource, so a change here needs matching there.
            ListedigitFormatDatas.Clear();
            ListedigitFormatDatas.Add("NUMBER");
            ListedigitFormatDatas.Add("HH:MM:SS");
            ListedigitFormatDatas.Add("MM:SS.s");
            ListedigitFormatDatas.Add("M:SS.ss");
            ListedigitFormatDatas.Add("ASCII");
            ListedigitFormatDatas.Add("CHARACTER");
            ListedigitFormatDatas.Add("ENUMERATION");
        }
    }
}
