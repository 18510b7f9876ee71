using System;
using System.Text;
using System.Xml.Serialization;

namespace DashEditor.Model
{
    /// <summary>
    /// Frame the dash receives; ID is hexadecimal text without prefix.
    /// </summary>
    public class GalvozaRxFrame
    {
        public string ID { get; set; } = "";
        [XmlIgnore]
        public uint IntegerID => CanConfiguration.Hex(ID);
    }

    /// <summary>
    /// Frame the dash sends: up to four data channels (data index, 0 = OFF), a frequency key
    /// (0 = OFF, 1, 2, 5, 10, 20, 50, 100 Hz), the byte order and the TCP devices it goes to.
    /// </summary>
    public class GalvozaTxFrame
    {
        public string ID { get; set; } = "";
        [XmlIgnore]
        public uint IntegerID => CanConfiguration.Hex(ID);
        public bool IsExtended { get; set; }
        public ushort Channel01 { get; set; }
        public ushort Channel02 { get; set; }
        public ushort Channel03 { get; set; }
        public ushort Channel04 { get; set; }
        public ushort Frequency { get; set; }
        public ushort DataOrder { get; set; }
        public bool Dest1 { get; set; }
        public bool Dest2 { get; set; }
        public bool Dest3 { get; set; }
        public bool Dest4 { get; set; }
        public bool Dest5 { get; set; }
        public bool Dest6 { get; set; }
        public bool Dest7 { get; set; }
        public bool Dest8 { get; set; }
        public bool Dest9 { get; set; }
        public bool Dest10 { get; set; }
        public bool Dest11 { get; set; }
        public bool Dest12 { get; set; }
        public bool Dest13 { get; set; }
        public bool Dest14 { get; set; }
    }

    /// <summary>
    /// Places a value (Data: 0 = VALUE, else data index + 1) into the TX frame IDTx, masked and
    /// shifted; the ushort members hold the eCan_* keys.
    /// </summary>
    public class GalvozaTxTable
    {
        public ushort IDTx { get; set; }
        public ushort Data { get; set; }
        public ushort Source { get; set; }
        public ushort Pos { get; set; }
        public ushort Size { get; set; }
        public ushort Shift { get; set; }
        public ushort Shift_Dir { get; set; }
        public ushort MaskOperator { get; set; }
        public string Mask { get; set; } = "";
    }

    /// <summary>
    /// Frame the dash sends to request data: eight hexadecimal bytes, a frequency key, a length
    /// and the data channel of the answer.
    /// </summary>
    public class GalvozaRequest
    {
        public string ID { get; set; } = "";
        [XmlIgnore]
        public uint IntegerID => CanConfiguration.Hex(ID);
        public bool isExtended { get; set; }
        public string B0 { get; set; } = "";
        public string B1 { get; set; } = "";
        public string B2 { get; set; } = "";
        public string B3 { get; set; } = "";
        public string B4 { get; set; } = "";
        public string B5 { get; set; } = "";
        public string B6 { get; set; } = "";
        public string B7 { get; set; } = "";
        public ushort Freq { get; set; }
        public ushort Length { get; set; }
        public uint DataAck { get; set; }
    }

    /// <summary>
    /// Gear value and the character the dash shows for it.
    /// </summary>
    public class GalvozaGear
    {
        public int Value { get; set; }
        public char Display { get; set; }
        [XmlIgnore]
        public byte[] ValueBytes => BitConverter.GetBytes(Value);
    }

    /// <summary>
    /// Device value identified by BindId, bound to a data channel (0 = OFF).
    /// </summary>
    public class GalvozaBindValue
    {
        public string BindId { get; set; } = "";
        public ushort Channel { get; set; }
        /// <summary>
        /// BindId in a zero-padded 16-byte field.
        /// </summary>
        [XmlIgnore]
        public byte[] BindIDBytes
        {
            get
            {
                byte[] bytes = new byte[16];
                Encoding.UTF8.GetBytes(BindId).CopyTo(bytes, 0);
                return bytes;
            }
        }

        public GalvozaBindValue() { }

        public GalvozaBindValue(string bindId, ushort channel)
        {
            BindId = bindId;
            Channel = channel;
        }
    }

    /// <summary>
    /// Device action, triggered by a data channel (0 = OFF).
    /// </summary>
    public class GalvozaAction
    {
        public string Name { get; set; } = "";
        public ushort Channel { get; set; }

        public GalvozaAction() { }

        public GalvozaAction(string name, ushort channel)
        {
            Name = name;
            Channel = channel;
        }
    }
}
