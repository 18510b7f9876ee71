/*
 * Application-wide flags for whether each panel is open, all starting false.
 */
using System;

namespace DashEditor.ViewModel
{
    public static class GalvozaStates
    {
        public static Boolean IsPnlToolsOpen { get; set; } = false;
        public static Boolean IsPnlScreensOpen { get; set; } = false;
        public static Boolean IsPnlPropertiesOpen { get; set; } = false;
        /// <summary>
        /// The setter is internal, so only code in this assembly can change this flag, while the
        /// other three can be set from anywhere.
        /// </summary>
        public static Boolean IspnlScreenTiles { get; internal set; } = false;
    }
}
