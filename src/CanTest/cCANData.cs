using System;
using System.ComponentModel;

namespace CanTest
{
    /// <summary>
    /// Signal carried by a frame: taille bytes (1 or 2) from byte pos, signed or not, big-endian
    /// (high byte at pos) or not, scaled by gain and offset. It reads its frame on every access.
    /// </summary>
    public class cCANData : INotifyPropertyChanged
    {
        public enum DataType
        {
            Type_Float
        }

        protected string name;
        public cTrameCAN Trame;
        protected byte taille;
        public byte pos;
        protected float gain;
        protected float offset;
        protected bool isSigned;
        protected bool isBigEndian;
        protected int rval;
        protected float val;

        public event PropertyChangedEventHandler PropertyChanged;

        public cCANData(string N, cTrameCAN T, byte size, byte P, float g, float o, bool signed, bool bigendian, DataType dt)
        {
            name = N;
            Trame = T;
            taille = size;
            pos = P;
            gain = g;
            offset = o;
            isSigned = signed;
            isBigEndian = bigendian;
        }

        public object Nom => name;

        /// <summary>
        /// Raw frame value, with no gain or offset applied.
        /// </summary>
        public int ValeurBrute
        {
            get
            {
                int b0 = Trame.GetData(pos);
                if (taille == 1)
                {
                    return isSigned ? (sbyte)b0 : b0;
                }
                int b1 = Trame.GetData((byte)(pos + 1));
                int raw = isBigEndian ? b1 + 256 * b0 : b0 + 256 * b1;
                return isSigned ? unchecked((short)raw) : raw;
            }
        }

        public float Valeur => ValeurBrute * gain + offset;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
