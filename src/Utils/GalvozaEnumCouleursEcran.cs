namespace DashEditor.Utils
{
    /// <summary>
    /// Screen colours, in the order of eLedColor: NOIRFIXE (#FF000000) is 0, BLANCFIXE (#FFFFFFFF) is 9.
    /// </summary>
    public enum GalvozaEnumCouleursEcran { NOIRFIXE = 0, BLEU, VERT_MED, CYAN, GRIS, ORANGE, ROUGE, MAGENTA, JAUNE, BLANCFIXE };
}
