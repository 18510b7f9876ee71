/*
 * Seven serializable format kinds, NUMBER at 0 through ENUMERATION at 6.
 */
using System;

namespace DashEditor.Views
{
    [Serializable]
    public enum DigitsFormatType { NUMBER, HHMMSS, MMSSs, MSSss, ASCII, CHARACTER, ENUMERATION }
}
