namespace DashEditor.Utils
{
    /// <summary>
    /// Same order as GalvozaEnumMessageModeInactive, so shared names have equal values.
    /// </summary>
    public enum GalvozaEnumMessageMode { DESC, VALUE, NAME_VAL, DESC_VAL, STRVAL, NAME_STRVAL, DESC_STRVAL, VAL_DESC, NAME_VAL_DESC, STRVAL_DESC, NAME_STRVAL_DESC };
}
