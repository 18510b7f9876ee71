/*
 * Converts between colour strings, LED type names and the integer codes of the screen and LED
 * colour enumerations. Comparisons use string.Equals, so they are exact and case-sensitive.
 * Unmatched input falls back to black or to an empty string rather than throwing. A null argument
 * to either string method throws NullReferenceException at the first Equals call.
 */
using System;

namespace DashEditor.Utils
{
    public static class GalvozaConverter
    {
        /// <summary>
        /// Accepts either an opaque ARGB hex string or an LED type name. For example, "#FF0000FF"
        /// gives BLEU and "ALERT" gives the LED ROUGE code. "#ff0000ff" in lower case matches
        /// nothing and returns the NOIRFIXE code.
        /// </summary>
        public static int getEnumValFromColor(string colorParam)
        {
            if (colorParam.Equals("#FF000000"))
                return (int)GalvozaEnumCouleursEcran.NOIRFIXE;
            else if (colorParam.Equals("#FF0000FF"))
                return (int)GalvozaEnumCouleursEcran.BLEU;
            else if (colorParam.Equals("#FF00FF00"))
                return (int)GalvozaEnumCouleursEcran.VERT_MED;
            else if (colorParam.Equals("#FF00FFFF"))
                return (int)GalvozaEnumCouleursEcran.CYAN;
            else if (colorParam.Equals("#FF808080"))
                return (int)GalvozaEnumCouleursEcran.GRIS;
            else if (colorParam.Equals("#FFFFC000"))
                return (int)GalvozaEnumCouleursEcran.ORANGE;
            else if (colorParam.Equals("#FFFF0000"))
                return (int)GalvozaEnumCouleursEcran.ROUGE;
            else if (colorParam.Equals("#FFFF00FF"))
                return (int)GalvozaEnumCouleursEcran.MAGENTA;
            else if (colorParam.Equals("#FFFFFF00"))
                return (int)GalvozaEnumCouleursEcran.JAUNE;
            else if (colorParam.Equals("#FFFFFFFF"))
                return (int)GalvozaEnumCouleursEcran.BLANCFIXE;
             else if (colorParam.Equals("TRIGGER"))
                return (int)GalvozaEnumCouleursLeds.VERT;
            else if (colorParam.Equals("ALERT"))
                return (int)GalvozaEnumCouleursLeds.ROUGE;
            else if (colorParam.Equals("DIAG"))
                return (int)GalvozaEnumCouleursLeds.ORANGE;
                
            // Par défaut, renvoi du code de la couleur noire
            return (int)GalvozaEnumCouleursEcran.NOIRFIXE;
        }

        /// <summary>
        /// Inverse of the colour branch above, covering the ten screen colours only. Any other
        /// code, including an LED code that matches none of these values, yields "".
        /// </summary>
        public static string getEnumColorFromVal(int colorParam)
        {
            if (colorParam == (int)GalvozaEnumCouleursEcran.NOIRFIXE)
                return "#FF000000";
            else if (colorParam == (int)GalvozaEnumCouleursEcran.BLEU)
                return "#FF0000FF";
            else if (colorParam == (int)GalvozaEnumCouleursEcran.VERT_MED)
                return "#FF00FF00";
            else if (colorParam == (int)GalvozaEnumCouleursEcran.CYAN)
                return "#FF00FFFF";
            else if (colorParam == (int)GalvozaEnumCouleursEcran.GRIS)
                return "#FF808080";
            else if (colorParam == (int)GalvozaEnumCouleursEcran.ORANGE)
                return "#FFFFC000";
            else if (colorParam == (int)GalvozaEnumCouleursEcran.ROUGE)
                return "#FFFF0000";
            else if (colorParam == (int)GalvozaEnumCouleursEcran.MAGENTA)
                return "#FFFF00FF";
            else if (colorParam == (int)GalvozaEnumCouleursEcran.JAUNE)
                return "#FFFFFF00";
            else if (colorParam == (int)GalvozaEnumCouleursEcran.BLANCFIXE)
                return "#FFFFFFFF";

            // Par défaut, renvoi chaine vide
            return "";
        }

        /// <summary>
        /// Same LED mapping as the tail of getEnumValFromColor. An unknown type such as "trigger"
        /// in lower case returns the screen NOIRFIXE code, not an LED code.
        /// </summary>
        public static int getEnumValFromLedType(string typeParam)
        {
            if (typeParam.Equals("TRIGGER"))
                return (int)GalvozaEnumCouleursLeds.VERT;
            else if (typeParam.Equals("ALERT"))
                return (int)GalvozaEnumCouleursLeds.ROUGE;
            else if (typeParam.Equals("DIAG"))
                return (int)GalvozaEnumCouleursLeds.ORANGE;

            // Par défaut, renvoi du code de la couleur noire
            return (int)GalvozaEnumCouleursEcran.NOIRFIXE;
        }

        /// <summary>
        /// Maps the literal codes 0, 1 and 2 to their type names, and anything else to "". These
        /// literals are compared directly, not through the LED enumeration.
        /// </summary>
        public static string getLedTypeFromEnumVal(int typeParam)
        {
            if (typeParam == 0)
                return "TRIGGER";
            else if (typeParam == 1)
                return "ALERT";
            else if (typeParam == 2)
                return "DIAG";

            // Par défaut, renvoi chaine vide
            return "";
        }
    }
}
