using System.Xml.Serialization;

namespace DashEditor.Model
{
    /// <summary>
    /// One enumeration: ten value/text pairs, in the order the binary export writes them. The
    /// digit preview reads every property whose name contains "Text", in declaration order, so no
    /// other property may contain that word.
    /// </summary>
    public class GalvozaEnumerationVals
    {
        [XmlAttribute]
        public string Name { get; set; } = "";
        [XmlAttribute]
        public int Value1 { get; set; }
        [XmlAttribute]
        public string Text1 { get; set; } = "";
        [XmlAttribute]
        public int Value2 { get; set; }
        [XmlAttribute]
        public string Text2 { get; set; } = "";
        [XmlAttribute]
        public int Value3 { get; set; }
        [XmlAttribute]
        public string Text3 { get; set; } = "";
        [XmlAttribute]
        public int Value4 { get; set; }
        [XmlAttribute]
        public string Text4 { get; set; } = "";
        [XmlAttribute]
        public int Value5 { get; set; }
        [XmlAttribute]
        public string Text5 { get; set; } = "";
        [XmlAttribute]
        public int Value6 { get; set; }
        [XmlAttribute]
        public string Text6 { get; set; } = "";
        [XmlAttribute]
        public int Value7 { get; set; }
        [XmlAttribute]
        public string Text7 { get; set; } = "";
        [XmlAttribute]
        public int Value8 { get; set; }
        [XmlAttribute]
        public string Text8 { get; set; } = "";
        [XmlAttribute]
        public int Value9 { get; set; }
        [XmlAttribute]
        public string Text9 { get; set; } = "";
        [XmlAttribute]
        public int Value10 { get; set; }
        [XmlAttribute]
        public string Text10 { get; set; } = "";

        public GalvozaEnumerationVals()
        {
        }
    }
}
