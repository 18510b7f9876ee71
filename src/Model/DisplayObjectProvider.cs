/*
 * Value types that describe fonts and their sizes, and enums for LED conversion, colour, type,
 * byte order and signedness settings.
 */
using DashEditor.Model;

namespace DashEditor.Model
{
    public struct tFontSize
    {
        public int iHeight;
        public int iWidth;
        public int iCorrection;
        public bool bOnlyDigit;
        public string fileName;
    }

    public struct tFonts
    {
        public string sName;
        public string sFriendlyName;
        /// <summary>
        /// Each font lists its available sizes as tFontSize entries.
        /// </summary>
        public tFontSize[] pSizes;
    }

    //----- Le convertisseur LED ---------
    public enum eConvType { LINEAR, BY_PART }
    public enum eLedColor
    {
        FF000000,
        FF0000FF,
        FF00FF00,
        FF00FFFF,
        FF808080,
        FFFFC000,
        FFFF0000,
        FFFF00FF,
        FFFFFF00,
        FFFFFFFF
    }

    public enum eLedType { ALERT, DIAG, TRIGGER, MSG }
    public enum eOrder { MSB_LSB, LSB_MSB }
    public enum eSigned { UNSIGNED, SIGNED }

}
