using System.Collections.Generic;
using System.Xml.Serialization;

namespace DashEditor.Model
{
    /// <summary>
    /// One product type of the config-settings list (ConfigSettings.xml): the screen size, the
    /// MainWindow modules shown for it and the place of each LED of the preview.
    /// </summary>
    public class GalvozaConfigSettings
    {
        [XmlAttribute]
        public string Type { get; set; } = "";
        /// <summary>
        /// A type that is not available can be neither created, imported nor sent.
        /// </summary>
        [XmlAttribute]
        public bool IsAvailable { get; set; }
        [XmlAttribute]
        public double ScreenWidth { get; set; }
        [XmlAttribute]
        public double ScreenHeight { get; set; }
        /// <summary>
        /// Name is the x:Name of a MenuItem, Button or Label of MainWindow.xaml.
        /// </summary>
        public List<GalvozaModuleSetting> ListModuleSettings { get; set; } = new List<GalvozaModuleSetting>();
        /// <summary>
        /// Name is the x:Name of an LED ellipse (Led1..16) or of its label (Led_label1..16).
        /// </summary>
        public List<GalvozaLedSetting> ListLedSettings { get; set; } = new List<GalvozaLedSetting>();
    }

    public class GalvozaModuleSetting
    {
        [XmlAttribute]
        public string Name { get; set; } = "";
        [XmlAttribute]
        public bool IsActive { get; set; }
    }

    public class GalvozaLedSetting
    {
        [XmlAttribute]
        public string Name { get; set; } = "";
        [XmlAttribute]
        public double MarginLeft { get; set; }
        [XmlAttribute]
        public double MarginTop { get; set; }
        [XmlAttribute]
        public double MarginRight { get; set; }
        [XmlAttribute]
        public double MarginBottom { get; set; }
    }
}
