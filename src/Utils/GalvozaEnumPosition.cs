/*
 * Serializable placements, TOP at 0 through FULL_SCREEN at 9, ten in all.
 */
using System;

namespace DashEditor.Utils
{
    [Serializable]
    public enum GalvozaEnumPosition { TOP = 0, MIDDLE, BOTTOM, TOP_LEFT, MIDDLE_LEFT, BOTTOM_LEFT, TOP_RIGHT, MIDDLE_RIGHT, BOTTOM_RIGHT, FULL_SCREEN };
}
