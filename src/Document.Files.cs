using DashEditor.Model.Datas;
using DashEditor.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DashEditor.Model
{
    /// <summary>
    /// The part of the Document read from the data files shipped beside the executable (fonts
    /// list, config settings, data sources) and the files it writes for the dashboard. It uses no
    /// WPF type.
    /// </summary>
    public partial class Document
    {
        public const string FONTS_FILE = "ConfigFonts.xml";
        public const string CONFIGSETTINGS_FILE = "ConfigSettings.xml";
        public const string DATASOURCES_FILE = "DataSources.xml";
        public const string VERSIONS_FILE = "Versions.txt";

        /// <summary>
        /// Font families of the font menu, each with its sizes. The FontSizes property of a text
        /// object (1..11) is the index + 1 in pSizes.
        /// </summary>
        public tFonts[] tableFonts;
        public int CurrentConfigFontFamily { get; set; }
        /// <summary>
        /// Settings of the current configuration type. Never null.
        /// </summary>
        public GalvozaConfigSettings _ConfigSettings = new GalvozaConfigSettings();
        public List<GalvozaConfigSettings> ListConfigSettingsSourceItems = new List<GalvozaConfigSettings>();
        /// <summary>
        /// The data sources the data table offers. The same instance is handed to
        /// Config.ListeDataTable, whose export turns the chosen index into its Code.
        /// </summary>
        public XapListDataSourceItems DataSourceItems = new XapListDataSourceItems();

        /// <summary>
        /// Reads the fonts list: ConfigFonts/Font[@Name, @FriendlyName]/Size[@Height, @Width,
        /// @Fix, @OnlyDigits, @Filename]. Name is the WPF font family shown in the editor.
        /// </summary>
        internal void LoadFonts(string filePathParam)
        {
            XmlDocument xmlFonts = new XmlDocument();
            xmlFonts.Load(filePathParam);
            XmlNodeList fonts = xmlFonts.SelectNodes("/" + GalvozaPath.XML_CONFIGFONT_NODE_ROOT + "/" + GalvozaPath.XML_CONFIGFONT_NODE_FONT);
            tFonts[] table = new tFonts[fonts.Count];
            for (int i = 0; i < fonts.Count; i++)
            {
                table[i].sName = fonts[i].Attributes[GalvozaPath.XML_CONFIGFONT_ATT_NAME].Value;
                table[i].sFriendlyName = fonts[i].Attributes[GalvozaPath.XML_CONFIGFONT_ATT_FRIENDLYNAME].Value;
                XmlNodeList sizes = fonts[i].SelectNodes(GalvozaPath.XML_CONFIGFONT_NODE_SIZE);
                table[i].pSizes = new tFontSize[sizes.Count];
                for (int j = 0; j < sizes.Count; j++)
                {
                    table[i].pSizes[j].iHeight = int.Parse(sizes[j].Attributes[GalvozaPath.XML_CONFIGFONTSIZE_ATT_HEIGHT].Value);
                    table[i].pSizes[j].iWidth = int.Parse(sizes[j].Attributes[GalvozaPath.XML_CONFIGFONTSIZE_ATT_WIDTH].Value);
                    table[i].pSizes[j].iCorrection = int.Parse(sizes[j].Attributes[GalvozaPath.XML_CONFIGFONTSIZE_ATT_FIX].Value);
                    table[i].pSizes[j].bOnlyDigit = bool.Parse(sizes[j].Attributes[GalvozaPath.XML_CONFIGFONTSIZE_ATT_ONLYDIGITS].Value);
                    table[i].pSizes[j].fileName = sizes[j].Attributes[GalvozaPath.XML_CONFIGFONTSIZE_ATT_FILENAME].Value;
                }
            }
            tableFonts = table;
        }

        /// <summary>
        /// Reads the config-settings list; the first type becomes the current settings until a
        /// situation chooses its own.
        /// </summary>
        internal void LoadConfigSettings(string filePathParam)
        {
            using (StreamReader reader = new StreamReader(filePathParam))
            {
                ListConfigSettingsSourceItems = (List<GalvozaConfigSettings>)new XmlSerializer(typeof(List<GalvozaConfigSettings>)).Deserialize(reader);
            }
            SelectConfigSettings("");
        }

        /// <summary>
        /// The settings of the given type, else those of the first type, else empty settings.
        /// </summary>
        internal void SelectConfigSettings(string typeParam)
        {
            _ConfigSettings = ListConfigSettingsSourceItems.Find(x => x.Type == typeParam)
                ?? (ListConfigSettingsSourceItems.Count > 0 ? ListConfigSettingsSourceItems[0] : new GalvozaConfigSettings());
        }

        internal void ReadDataSourceItems(string filePathParam)
        {
            using (StreamReader reader = new StreamReader(filePathParam))
            {
                DataSourceItems = (XapListDataSourceItems)new XmlSerializer(typeof(XapListDataSourceItems)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Writes the editor's file version (e.g. "1.0.0.0") for the dashboard. Returns false on
        /// error.
        /// </summary>
        public bool ExportDashEditorVersion(string filePathParam)
        {
            try
            {
                File.WriteAllText(filePathParam, FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion);
                return true;
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[Document].ExportDashEditorVersion() : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the compatibility history shipped beside the executable. Returns false on error.
        /// </summary>
        public bool CopyCompatibilityHistoryFile(string filePathParam)
        {
            try
            {
                File.Copy(AppDomain.CurrentDomain.BaseDirectory + VERSIONS_FILE, filePathParam, true);
                return true;
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[Document].CopyCompatibilityHistoryFile() : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes "Fonts.bin" for the current font family, with the header used by the other
        /// exports: header int, 16-byte export name, the size count, then per size the height,
        /// width, correction and only-digits ints and the 32-byte font file name. The font files
        /// found in PATH_FONTS under those names are copied beside it.
        /// </summary>
        public bool ExportFontsToBinary(string folderPathParam)
        {
            try
            {
                byte[] toS16 = new byte[16];
                byte[] toS32 = new byte[32];
                tFonts font = tableFonts[CurrentConfigFontFamily];
                using (var f = File.Open(folderPathParam + "Fonts.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(toS16, 0);
                    m.Write(toS16);
                    m.Write(font.pSizes.Length);
                    foreach (tFontSize size in font.pSizes)
                    {
                        m.Write(size.iHeight);
                        m.Write(size.iWidth);
                        m.Write(size.iCorrection);
                        m.Write(Convert.ToInt32(size.bOnlyDigit));
                        Encoding.UTF8.GetBytes(size.fileName).CopyTo(toS32, 0);
                        m.Write(toS32);
                        Array.Clear(toS32, 0, toS32.Length);
                        if (File.Exists(Path.Combine(GalvozaPath.PATH_FONTS, size.fileName)))
                            File.Copy(Path.Combine(GalvozaPath.PATH_FONTS, size.fileName), folderPathParam + size.fileName, true);
                    }
                    m.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[Document].ExportFontsToBinary() : " + e.Message);
                return false;
            }
        }
    }
}
