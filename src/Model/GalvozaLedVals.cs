using System.Xml.Serialization;

namespace DashEditor.Model
{
    /// <summary>
    /// One row of the LED table, and of the button table beside it. After ID, properties are
    /// declared in the order the binary export writes them; buttons leave out BindingMsg,
    /// Priority and ActParam. Bindings are 1-based positions in the data, diag, alert message and
    /// activation name lists, 0 being OFF.
    /// </summary>
    public class GalvozaLedVals
    {
        [XmlAttribute]
        public int ID { get; set; }
        /// <summary>
        /// eLedType: 0 ALERT, 1 DIAG, 2 TRIGGER, 3 MSG.
        /// </summary>
        [XmlAttribute]
        public int Type { get; set; }
        [XmlAttribute]
        public ushort BindingData { get; set; }
        [XmlAttribute]
        public ushort BindingDiag { get; set; }
        [XmlAttribute]
        public ushort BindingMsg { get; set; }
        [XmlAttribute]
        public int Trigger1 { get; set; }
        [XmlAttribute]
        public int Trigger2 { get; set; }
        // Colours are packed ARGB ints (System.Drawing.Color.ToArgb).
        [XmlAttribute]
        public int ColorT0 { get; set; }
        [XmlAttribute]
        public int ColorT1 { get; set; }
        [XmlAttribute]
        public int ColorT2 { get; set; }
        [XmlAttribute]
        public uint BlinkPeriod { get; set; }
        [XmlAttribute]
        public float BlinkTreshold { get; set; }
        [XmlAttribute]
        public int Priority { get; set; }
        [XmlAttribute]
        public ushort ActParam { get; set; }

        public GalvozaLedVals()
        {
        }
    }
}
