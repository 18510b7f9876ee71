/*
 * Shared application-wide values: a priority ceiling that defaults to 200, and labels keyed by
 * priority number that start out empty.
 */
using System.Collections.Generic;

namespace DashEditor.Utils
{
    public static class GalvozaAppServices
    {
        public static int maxPriority = 200;
        public static Dictionary<int, string> priorityLabels = new Dictionary<int, string>();
    }
}
