/*
 * Static holders for folder paths, the selected language and the fixed element and attribute names
 * of the font configuration XML.
 */
namespace DashEditor.Utils
{
    public static class GalvozaPath
    {
        /// <summary>
        /// GALVOZA_EXPORT and LangueSelected start as empty strings, while every PATH_ and
        /// ROOT_PATH field stays null until assigned.
        /// </summary>
        public static string GALVOZA_EXPORT = "";
        public static string ROOT_PATH;
        public static string PATH_DATA;
        public static string PATH_MASKS;
        public static string PATH_LOGOS;
        public static string PATH_CONFIGS;
        public static string PATH_BACKGROUNDS;
        public static string PATH_LEDS;
        public static string PATH_DIAGS;
        public static string PATH_ALERTMSG;
        public static string PATH_FONTS;
        public static string PATH_THEMES;
        public static string PATH_MCU;
        public static string PATH_GRAPHICS;

        public static string PATH_CONFIGS_DATA;
        public static string PATH_CONFIGS_DIAGS;
        public static string PATH_CONFIGS_LEDS;
        public static string PATH_CONFIGS_ALERTMSG;
        public static string PATH_CONFIGS_ENUMERATIONS;
        public static string PATH_SITUATION;
        public static string PATH_CONFIGS_HARDWARECONFIG;

        public static string LangueSelected = "";

        /// <summary>
        /// The constants below are compile-time names for the font configuration document.
        /// "ConfigFonts" is the root, holding "Font" entries with "Name" and "FriendlyName". Each
        /// "Font" holds "Size" entries carrying "Height", "Width", "Fix", "OnlyDigits" and
        /// "Filename". Renaming any of them changes which XML is read or written.
        /// </summary>
        public const string XML_CONFIGFONT_NODE_ROOT = "ConfigFonts";
        public const string XML_CONFIGFONT_NODE_FONT = "Font";
        public const string XML_CONFIGFONT_ATT_NAME = "Name";
        public const string XML_CONFIGFONT_ATT_FRIENDLYNAME = "FriendlyName";
        public const string XML_CONFIGFONT_NODE_SIZE = "Size";
        public const string XML_CONFIGFONTSIZE_ATT_HEIGHT = "Height";
        public const string XML_CONFIGFONTSIZE_ATT_WIDTH = "Width";
        public const string XML_CONFIGFONTSIZE_ATT_FIX = "Fix";
        public const string XML_CONFIGFONTSIZE_ATT_ONLYDIGITS = "OnlyDigits";
        public const string XML_CONFIGFONTSIZE_ATT_FILENAME = "Filename";
    }
}
