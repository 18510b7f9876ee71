/*
 * Three serializable modes: Fix is 0, SetDiming is 1 and DayNight is 2.
 */
using System;

namespace DashEditor.Views.Windows {
    [Serializable]
    public enum eMode { Fix, SetDiming, DayNight };
}
