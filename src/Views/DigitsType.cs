/*
 * Five serializable kinds, ACTUAL at 0 through TIMES4 at 4.
 */
using System;

namespace DashEditor.Views
{
    [Serializable]
    public enum DigitsType { ACTUAL, MIN, MAX, TIMES0, TIMES4}
}
