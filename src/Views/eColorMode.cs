/*
 * Serializable pair: ENUM_COLORMODE_DISCRETE is 0 and ENUM_COLORMODE_CONTINUOUS is 1.
 */
using System;

namespace DashEditor.Views
{
    [Serializable]
    public enum eColorMode { ENUM_COLORMODE_DISCRETE, ENUM_COLORMODE_CONTINUOUS };
}
