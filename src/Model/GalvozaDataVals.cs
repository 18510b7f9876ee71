/*
 * Stores one row of the data channel table as XML attributes. Each property is backed by a private
 * field, and its setter stores the value and then calls OnPropertyChanged with the property's
 * name, so a bound grid cell refreshes. The packed colour ints are also read and written by the
 * WPF colour views in the other part of the class. Those views have no notification of their own:
 * setting ALColor raises PropertyChanged for "AL". The copy constructor duplicates a row by
 * reflection over every public read/write property, so a new property is copied with no change to
 * it.
 */
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

namespace DashEditor.Model
{
    /// <summary>
    /// One row of the data channel table. Properties are declared in the order the binary export
    /// writes them, which is also the column order of the data grid. The WPF colour views of the
    /// packed colours are in GalvozaDataVals.Colors.cs.
    /// </summary>
    public partial class GalvozaDataVals : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until a listener subscribes. OnPropertyChanged uses the null-conditional
        /// call, so setters on an unbound row raise nothing and do not throw.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter raises PropertyChanged, even when the new value equals the old one, so
        /// assigning the same value still refreshes listeners. The name passed is a string literal.
        /// If a property is renamed and its literal is not, bindings to the new name stop updating
        /// without any error.
        /// </summary>
        private string _name = "";
        /// <summary>
        /// XmlSerializer writes this as an attribute. When the attribute is missing on load, the
        /// setter is not called and Name keeps its "" initialiser instead of becoming null.
        /// </summary>
        [XmlAttribute]
        public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }
        private float _min;
        [XmlAttribute]
        public float Min { get { return _min; } set { _min = value; OnPropertyChanged("Min"); } }
        private float _max;
        [XmlAttribute]
        public float Max { get { return _max; } set { _max = value; OnPropertyChanged("Max"); } }
        private float _alVal;
        [XmlAttribute]
        public float ALVal { get { return _alVal; } set { _alVal = value; OnPropertyChanged("ALVal"); } }
        private float _wlVal;
        [XmlAttribute]
        public float WLVal { get { return _wlVal; } set { _wlVal = value; OnPropertyChanged("WLVal"); } }
        private float _whVal;
        [XmlAttribute]
        public float WHVal { get { return _whVal; } set { _whVal = value; OnPropertyChanged("WHVal"); } }
        private float _alhVal;
        [XmlAttribute]
        public float ALHVal { get { return _alhVal; } set { _alhVal = value; OnPropertyChanged("ALHVal"); } }
        private bool _sign;
        [XmlAttribute]
        public bool Sign { get { return _sign; } set { _sign = value; OnPropertyChanged("Sign"); } }
        private int _intPart;
        [XmlAttribute]
        public int IntPart { get { return _intPart; } set { _intPart = value; OnPropertyChanged("IntPart"); } }
        private int _floatPart;
        [XmlAttribute]
        public int FloatPart { get { return _floatPart; } set { _floatPart = value; OnPropertyChanged("FloatPart"); } }
        private ushort _extColor;
        [XmlAttribute]
        public ushort ExtColor { get { return _extColor; } set { _extColor = value; OnPropertyChanged("ExtColor"); } }
        // Colours are packed ARGB ints (System.Drawing.Color.ToArgb).
        private int _al;
        /// <summary>
        /// AL, WL, N, WH and AH back ALColor, WLColor, NColor, WHColor and AHColor. A change made
        /// through a colour view lands here, so the event names the int property rather than the
        /// colour view.
        /// </summary>
        [XmlAttribute]
        public int AL { get { return _al; } set { _al = value; OnPropertyChanged("AL"); } }
        private int _wl;
        [XmlAttribute]
        public int WL { get { return _wl; } set { _wl = value; OnPropertyChanged("WL"); } }
        private int _n;
        [XmlAttribute]
        public int N { get { return _n; } set { _n = value; OnPropertyChanged("N"); } }
        private int _wh;
        [XmlAttribute]
        public int WH { get { return _wh; } set { _wh = value; OnPropertyChanged("WH"); } }
        private int _ah;
        [XmlAttribute]
        public int AH { get { return _ah; } set { _ah = value; OnPropertyChanged("AH"); } }
        private int _fault;
        [XmlAttribute]
        public int Fault { get { return _fault; } set { _fault = value; OnPropertyChanged("Fault"); } }
        // Fault sources: 0 = OFF, 1 = MIN-MAX, data i at i + 2.
        private int _srcFault1;
        /// <summary>
        /// Worked value under the encoding above: SrcFault1 = 5 selects data index 3, and SrcFault1
        /// = 1 selects MIN-MAX rather than a data channel.
        /// </summary>
        [XmlAttribute]
        public int SrcFault1 { get { return _srcFault1; } set { _srcFault1 = value; OnPropertyChanged("SrcFault1"); } }
        private float _faultThreshold1;
        [XmlAttribute]
        public float FaultThreshold1 { get { return _faultThreshold1; } set { _faultThreshold1 = value; OnPropertyChanged("FaultThreshold1"); } }
        private ushort _opFault1;
        [XmlAttribute]
        public ushort OpFault1 { get { return _opFault1; } set { _opFault1 = value; OnPropertyChanged("OpFault1"); } }
        /// <summary>
        /// Holds a second, independent fault source with its own threshold and operator. SrcFault1
        /// and SrcFault2 are plain ints, so nothing here keeps them in the encoded range.
        /// </summary>
        private int _srcFault2;
        [XmlAttribute]
        public int SrcFault2 { get { return _srcFault2; } set { _srcFault2 = value; OnPropertyChanged("SrcFault2"); } }
        private float _faultThreshold2;
        [XmlAttribute]
        public float FaultThreshold2 { get { return _faultThreshold2; } set { _faultThreshold2 = value; OnPropertyChanged("FaultThreshold2"); } }
        private ushort _opFault2;
        [XmlAttribute]
        public ushort OpFault2 { get { return _opFault2; } set { _opFault2 = value; OnPropertyChanged("OpFault2"); } }
        private ushort _srcAlert;
        [XmlAttribute]
        public ushort SrcAlert { get { return _srcAlert; } set { _srcAlert = value; OnPropertyChanged("SrcAlert"); } }
        private float _trigAlert;
        [XmlAttribute]
        public float TrigAlert { get { return _trigAlert; } set { _trigAlert = value; OnPropertyChanged("TrigAlert"); } }
        private ushort _opAlert;
        [XmlAttribute]
        public ushort OpAlert { get { return _opAlert; } set { _opAlert = value; OnPropertyChanged("OpAlert"); } }
        private ushort _srcAlert2;
        [XmlAttribute]
        public ushort SrcAlert2 { get { return _srcAlert2; } set { _srcAlert2 = value; OnPropertyChanged("SrcAlert2"); } }
        private float _trigAlert2;
        [XmlAttribute]
        public float TrigAlert2 { get { return _trigAlert2; } set { _trigAlert2 = value; OnPropertyChanged("TrigAlert2"); } }
        private ushort _opAlert2;
        [XmlAttribute]
        public ushort OpAlert2 { get { return _opAlert2; } set { _opAlert2 = value; OnPropertyChanged("OpAlert2"); } }
        private ushort _srcAlert3;
        [XmlAttribute]
        public ushort SrcAlert3 { get { return _srcAlert3; } set { _srcAlert3 = value; OnPropertyChanged("SrcAlert3"); } }
        private float _trigAlert3;
        [XmlAttribute]
        public float TrigAlert3 { get { return _trigAlert3; } set { _trigAlert3 = value; OnPropertyChanged("TrigAlert3"); } }
        private ushort _opAlert3;
        [XmlAttribute]
        public ushort OpAlert3 { get { return _opAlert3; } set { _opAlert3 = value; OnPropertyChanged("OpAlert3"); } }
        private int _delayA;
        [XmlAttribute]
        public int DelayA { get { return _delayA; } set { _delayA = value; OnPropertyChanged("DelayA"); } }
        private int _tempoA;
        [XmlAttribute]
        public int TempoA { get { return _tempoA; } set { _tempoA = value; OnPropertyChanged("TempoA"); } }
        private int _priorA;
        [XmlAttribute]
        public int PriorA { get { return _priorA; } set { _priorA = value; OnPropertyChanged("PriorA"); } }
        // Alert message indexes: 0 = OFF, 1 = NAME+ VALUE, message i at i + 2.
        private ushort _diagAL;
        /// <summary>
        /// Worked value under the encoding above: DiagAL = 2 selects the first alert message (index
        /// 0), and DiagAL = 4 selects index 2. Removing or reordering alert messages shifts what
        /// these stored numbers point at.
        /// </summary>
        [XmlAttribute]
        public ushort DiagAL { get { return _diagAL; } set { _diagAL = value; OnPropertyChanged("DiagAL"); } }
        private ushort _diagWL;
        [XmlAttribute]
        public ushort DiagWL { get { return _diagWL; } set { _diagWL = value; OnPropertyChanged("DiagWL"); } }
        private ushort _diagWH;
        [XmlAttribute]
        public ushort DiagWH { get { return _diagWH; } set { _diagWH = value; OnPropertyChanged("DiagWH"); } }
        private ushort _diagAH;
        [XmlAttribute]
        public ushort DiagAH { get { return _diagAH; } set { _diagAH = value; OnPropertyChanged("DiagAH"); } }
        /// <summary>
        /// DiagD is the fifth of the message links, written after DiagAH in the export because the
        /// properties are declared in that order.
        /// </summary>
        private ushort _diagD;
        [XmlAttribute]
        public ushort DiagD { get { return _diagD; } set { _diagD = value; OnPropertyChanged("DiagD"); } }
        private ushort _convType;
        [XmlAttribute]
        public ushort ConvType { get { return _convType; } set { _convType = value; OnPropertyChanged("ConvType"); } }
        private float _gain;
        [XmlAttribute]
        public float Gain { get { return _gain; } set { _gain = value; OnPropertyChanged("Gain"); } }
        private float _offset;
        [XmlAttribute]
        public float Offset { get { return _offset; } set { _offset = value; OnPropertyChanged("Offset"); } }
        private float _trsholdX1;
        [XmlAttribute]
        public float TrsholdX1 { get { return _trsholdX1; } set { _trsholdX1 = value; OnPropertyChanged("TrsholdX1"); } }
        private float _trsholdY1;
        [XmlAttribute]
        public float TrsholdY1 { get { return _trsholdY1; } set { _trsholdY1 = value; OnPropertyChanged("TrsholdY1"); } }
        private float _trsholdX2;
        [XmlAttribute]
        public float TrsholdX2 { get { return _trsholdX2; } set { _trsholdX2 = value; OnPropertyChanged("TrsholdX2"); } }
        private float _trsholdY2;
        [XmlAttribute]
        public float TrsholdY2 { get { return _trsholdY2; } set { _trsholdY2 = value; OnPropertyChanged("TrsholdY2"); } }
        private float _trsholdX3;
        [XmlAttribute]
        public float TrsholdX3 { get { return _trsholdX3; } set { _trsholdX3 = value; OnPropertyChanged("TrsholdX3"); } }
        private float _trsholdY3;
        [XmlAttribute]
        public float TrsholdY3 { get { return _trsholdY3; } set { _trsholdY3 = value; OnPropertyChanged("TrsholdY3"); } }
        private float _trsholdX4;
        [XmlAttribute]
        public float TrsholdX4 { get { return _trsholdX4; } set { _trsholdX4 = value; OnPropertyChanged("TrsholdX4"); } }
        private float _trsholdY4;
        [XmlAttribute]
        public float TrsholdY4 { get { return _trsholdY4; } set { _trsholdY4 = value; OnPropertyChanged("TrsholdY4"); } }
        private float _trsholdX5;
        [XmlAttribute]
        public float TrsholdX5 { get { return _trsholdX5; } set { _trsholdX5 = value; OnPropertyChanged("TrsholdX5"); } }
        private float _trsholdY5;
        [XmlAttribute]
        public float TrsholdY5 { get { return _trsholdY5; } set { _trsholdY5 = value; OnPropertyChanged("TrsholdY5"); } }
        private float _trsholdX6;
        [XmlAttribute]
        public float TrsholdX6 { get { return _trsholdX6; } set { _trsholdX6 = value; OnPropertyChanged("TrsholdX6"); } }
        private float _trsholdY6;
        [XmlAttribute]
        public float TrsholdY6 { get { return _trsholdY6; } set { _trsholdY6 = value; OnPropertyChanged("TrsholdY6"); } }
        private ushort _openCanTrame;
        [XmlAttribute]
        public ushort OpenCanTrame { get { return _openCanTrame; } set { _openCanTrame = value; OnPropertyChanged("OpenCanTrame"); } }
        private ushort _openCanSize;
        [XmlAttribute]
        public ushort OpenCanSize { get { return _openCanSize; } set { _openCanSize = value; OnPropertyChanged("OpenCanSize"); } }
        private ushort _openCanSigned;
        [XmlAttribute]
        public ushort OpenCanSigned { get { return _openCanSigned; } set { _openCanSigned = value; OnPropertyChanged("OpenCanSigned"); } }
        private ushort _openCanOrder;
        [XmlAttribute]
        public ushort OpenCanOrder { get { return _openCanOrder; } set { _openCanOrder = value; OnPropertyChanged("OpenCanOrder"); } }
        /// <summary>
        /// This is the only OpenCan property declared as int. The others are ushort, so the binary
        /// field size for this value differs from its neighbours.
        /// </summary>
        private int _openCanMask;
        [XmlAttribute]
        public int OpenCanMask { get { return _openCanMask; } set { _openCanMask = value; OnPropertyChanged("OpenCanMask"); } }
        private ushort _openCanOffset;
        [XmlAttribute]
        public ushort OpenCanOffset { get { return _openCanOffset; } set { _openCanOffset = value; OnPropertyChanged("OpenCanOffset"); } }
        private ushort _posMode;
        [XmlAttribute]
        public ushort PosMode { get { return _posMode; } set { _posMode = value; OnPropertyChanged("PosMode"); } }
        private ushort _openCanPos;
        [XmlAttribute]
        public ushort OpenCanPos { get { return _openCanPos; } set { _openCanPos = value; OnPropertyChanged("OpenCanPos"); } }
        private ushort _freqAcq;
        [XmlAttribute]
        public ushort FreqAcq { get { return _freqAcq; } set { _freqAcq = value; OnPropertyChanged("FreqAcq"); } }
        private ushort _arrondi;
        [XmlAttribute]
        public ushort Arrondi { get { return _arrondi; } set { _arrondi = value; OnPropertyChanged("Arrondi"); } }
        private float _filtreFC;
        [XmlAttribute]
        public float FiltreFC { get { return _filtreFC; } set { _filtreFC = value; OnPropertyChanged("FiltreFC"); } }
        private ushort _dataSource;
        [XmlAttribute]
        public ushort DataSource { get { return _dataSource; } set { _dataSource = value; OnPropertyChanged("DataSource"); } }
        /// <summary>
        /// Mx0 to Mx7 are eight separate uint attributes. Their declaration order is also their
        /// export and grid column order, so inserting one between them moves every later field.
        /// </summary>
        private uint _mx0;
        [XmlAttribute]
        public uint Mx0 { get { return _mx0; } set { _mx0 = value; OnPropertyChanged("Mx0"); } }
        private uint _mx1;
        [XmlAttribute]
        public uint Mx1 { get { return _mx1; } set { _mx1 = value; OnPropertyChanged("Mx1"); } }
        private uint _mx2;
        [XmlAttribute]
        public uint Mx2 { get { return _mx2; } set { _mx2 = value; OnPropertyChanged("Mx2"); } }
        private uint _mx3;
        [XmlAttribute]
        public uint Mx3 { get { return _mx3; } set { _mx3 = value; OnPropertyChanged("Mx3"); } }
        private uint _mx4;
        [XmlAttribute]
        public uint Mx4 { get { return _mx4; } set { _mx4 = value; OnPropertyChanged("Mx4"); } }
        private uint _mx5;
        [XmlAttribute]
        public uint Mx5 { get { return _mx5; } set { _mx5 = value; OnPropertyChanged("Mx5"); } }
        private uint _mx6;
        [XmlAttribute]
        public uint Mx6 { get { return _mx6; } set { _mx6 = value; OnPropertyChanged("Mx6"); } }
        private uint _mx7;
        [XmlAttribute]
        public uint Mx7 { get { return _mx7; } set { _mx7 = value; OnPropertyChanged("Mx7"); } }
        private ushort _enumSrc;
        [XmlAttribute]
        public ushort EnumSrc { get { return _enumSrc; } set { _enumSrc = value; OnPropertyChanged("EnumSrc"); } }
        // Value and BG are not exported to the dashboard.
        private float _value;
        [XmlAttribute]
        public float Value { get { return _value; } set { _value = value; OnPropertyChanged("Value"); } }
        /// <summary>
        /// BG backs BGColor in the other part of the class. Like Value above, it is saved in the
        /// XML but not in the dashboard export.
        /// </summary>
        private int _bg;
        [XmlAttribute]
        public int BG { get { return _bg; } set { _bg = value; OnPropertyChanged("BG"); } }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create rows when loading.
        /// Because the copy constructor exists, this one would not be generated implicitly, so
        /// removing it breaks deserialisation.
        /// </summary>
        public GalvozaDataVals()
        {
        }

        /// <summary>
        /// Copies every read/write property of the source row, as used by the table's paste.
        /// </summary>
        public GalvozaDataVals(GalvozaDataVals dataValsParam)
        {
            // GetProperties returns the colour views too. They are read/write, so they are copied
            // as well and write through to their int fields a second time. The copy is shallow,
            // but every property holds a value type or an immutable string, so the new row shares
            // no mutable state with the source. A null source makes GetValue throw on the first
            // property.
            foreach (PropertyInfo info in typeof(GalvozaDataVals).GetProperties())
            {
                // All current properties have both accessors, so this check filters nothing today.
                // A get-only property would be skipped instead of making SetValue throw. Each
                // SetValue goes through the normal setter and raises PropertyChanged, but no
                // listener can be subscribed to a row still under construction.
                if (info.CanRead && info.CanWrite)
                    info.SetValue(this, info.GetValue(dataValsParam));
            }
        }

        /// <summary>
        /// Public so that code outside the setters can force a refresh. Following the WPF
        /// convention, a null or empty name tells bound views that every property may have changed.
        /// </summary>
        public void OnPropertyChanged(string propertyNameParam)
        {
            // The null-conditional invoke reads the delegate once. A handler removed on another
            // thread between the check and the call therefore cannot cause a
            // NullReferenceException.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyNameParam));
        }
    }
}
