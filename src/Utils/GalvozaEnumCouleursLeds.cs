namespace DashEditor.Utils
{
    /// <summary>
    /// LED colour of each LED type: VERT for TRIGGER (0), ROUGE for ALERT (1), ORANGE for DIAG (2).
    /// </summary>
    public enum GalvozaEnumCouleursLeds { VERT = 0, ROUGE, ORANGE };
}
