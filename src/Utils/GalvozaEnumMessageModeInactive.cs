namespace DashEditor.Utils
{
    /// <summary>
    /// INACTIVE is 11, after the eleven members shared with GalvozaEnumMessageMode.
    /// </summary>
    public enum GalvozaEnumMessageModeInactive { DESC, VALUE, NAME_VAL, DESC_VAL, STRVAL, NAME_STRVAL, DESC_STRVAL, VAL_DESC, NAME_VAL_DESC, STRVAL_DESC, NAME_STRVAL_DESC, INACTIVE };
}
