using DashEditor.Utils;
using System.Xml.Serialization;

namespace DashEditor.Model
{
    /// <summary>
    /// One alert message: where and how its one or two lines show, and its colours, in the order
    /// the binary export writes them. Data rows point at it through DiagAL ... DiagD.
    /// </summary>
    public class GalvozaAlertMsgVals
    {
        [XmlAttribute]
        public string Name { get; set; } = "";
        [XmlAttribute]
        public GalvozaEnumPosition Position { get; set; }
        [XmlAttribute]
        public int NbLines { get; set; } = 1;
        [XmlAttribute]
        public GalvozaEnumMessageMode Line1Mode { get; set; }
        [XmlAttribute]
        public string Description { get; set; } = "";
        [XmlAttribute]
        public ushort Line1Data { get; set; }
        [XmlAttribute]
        public GalvozaEnumMessageModeInactive Line2Mode { get; set; } = GalvozaEnumMessageModeInactive.INACTIVE;
        [XmlAttribute]
        public string Line2Description { get; set; } = "";
        [XmlAttribute]
        public ushort Line2Data { get; set; }
        // Colours are packed ARGB ints (System.Drawing.Color.ToArgb).
        [XmlAttribute]
        public int TextColor { get; set; }
        [XmlAttribute]
        public GalvozaEnumColorMode BackColorMode { get; set; }
        [XmlAttribute]
        public int BackColor { get; set; }
        [XmlAttribute]
        public int BlinkPeriod { get; set; }

        public GalvozaAlertMsgVals()
        {
        }
    }
}
