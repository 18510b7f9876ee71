using System.Xml.Serialization;

namespace DashEditor.Model
{
    /// <summary>
    /// One LED activation pattern: a unique name, offered in the LED table's ActParam combo, and
    /// one value per LED, exported as one byte each.
    /// </summary>
    public class GalvozaLedActivationParam
    {
        [XmlAttribute]
        public string Name { get; set; } = "";
        [XmlAttribute]
        public int Led1 { get; set; }
        [XmlAttribute]
        public int Led2 { get; set; }
        [XmlAttribute]
        public int Led3 { get; set; }
        [XmlAttribute]
        public int Led4 { get; set; }
        [XmlAttribute]
        public int Led5 { get; set; }
        [XmlAttribute]
        public int Led6 { get; set; }
        [XmlAttribute]
        public int Led7 { get; set; }
        [XmlAttribute]
        public int Led8 { get; set; }
        [XmlAttribute]
        public int Led9 { get; set; }
        [XmlAttribute]
        public int Led10 { get; set; }
        [XmlAttribute]
        public int Led11 { get; set; }
        [XmlAttribute]
        public int Led12 { get; set; }
        [XmlAttribute]
        public int Led13 { get; set; }
        [XmlAttribute]
        public int Led14 { get; set; }
        [XmlAttribute]
        public int Led15 { get; set; }
        [XmlAttribute]
        public int Led16 { get; set; }

        public GalvozaLedActivationParam()
        {
        }
    }
}
