/*
 * Decodes a one- or two-byte signal from a CAN frame into a raw integer and a scaled float, and
 * encodes a float back into frame bytes. The constructor fills the inherited fields and registers
 * the signal in the frame's ListParam. Valeur scales the raw bytes once with gain and offset and
 * caches the result until SetUnConfigured. Its setter stores a value to send instead, and
 * GetCANVal turns that cached value back into raw bytes.
 */
using System;

namespace CanTest
{
    public class cCANDataConfig : cCANData
    {
        private float valConfig;
        private bool isConfigured;
        /// <summary>
        /// Transparency byte passed to the constructor; it is only stored and exposed through
        /// Transparence.
        /// </summary>
        private byte alpha;
        public  Object Nom => name;

        public byte Transparence => alpha;
        /// <summary>
        /// Unscaled integer read straight from the frame on every call, with no caching. Big-endian
        /// puts the high byte at pos: bytes 0x01 then 0x2C give 0x2C + 256 * 0x01 = 300. For any
        /// taille other than 1 or 2 the switch leaves rval as it was.
        /// </summary>
        public Object ValeurBrute
        {
            get
            {
                switch (taille)
                {
                    case 1:
                        if (isSigned)
                        {
                            rval = (sbyte)Trame.GetData(pos);
                        }
                        else
                        {
                            rval = Trame.GetData(pos);
                        }
                        break;
                    case 2:
                        if (isSigned)
                        {
                            if (isBigEndian)
                            {
                                // The unchecked cast reinterprets the 16-bit sum as two's
                                // complement: 0xFF at pos and 0xFE after it give 0xFE + 256 * 0xFF
                                // = 65534, which becomes -2.
                                rval = unchecked((short)(Trame.GetData((byte)(pos + 1)) + 256 * (Trame.GetData(pos))));
                            }
                            else
                            {
                                rval = unchecked((short)(Trame.GetData(pos) + 256 * Trame.GetData((byte)(pos + 1))));
                            }
                        }
                        else
                        {
                            if (isBigEndian)
                            {
                                rval = Trame.GetData((byte)(pos + 1)) + 256 * (Trame.GetData(pos));
                            }
                            else
                            {
                                rval = Trame.GetData(pos) + 256 * Trame.GetData((byte)(pos + 1));
                            }
                        }
                        break;
                }
                return rval;
            }
        }
        /// <summary>
        /// Scaled value, raw * gain + offset, computed once and then returned from valConfig until
        /// SetUnConfigured clears the flag; raw 650 with gain 0.1 and offset -40 gives 25. The
        /// setter skips decoding, so a value chosen for sending survives later reads.
        /// </summary>
        public float Valeur
        {
            get
            {
                if (isConfigured)
                {
                    return valConfig;
                }
                switch (taille)
                {
                    case 1:
                        if (isSigned)
                        {
                            val = (sbyte)Trame.GetData(pos);
                        }
                        else
                        {
                            val = Trame.GetData(pos);
                        }
                        break;
                    case 2:
                        if (isSigned)
                        {
                            if (isBigEndian)
                            {
                                val = unchecked((short)(Trame.GetData((byte)(pos + 1)) + 256 * (Trame.GetData(pos))));
                            }
                            else
                            {
                                val = unchecked((short)(Trame.GetData(pos) + 256 * Trame.GetData((byte)(pos + 1))));
                            }
                        }
                        else
                        {
                            if (isBigEndian)
                            {
                                val = Trame.GetData((byte)(pos + 1)) + 256 * (Trame.GetData(pos));
                            }
                            else
                            {
                                val = Trame.GetData(pos) + 256 * Trame.GetData((byte)(pos + 1));
                            }
                        }
                        break;
                }
                // Because of this cache, later frame updates are not seen until SetUnConfigured is
                // called.
                valConfig = val * gain + offset;
                isConfigured = true;
                return valConfig;
            }
            set
            {
                valConfig = value;
                isConfigured = true;
            }
        }


        public cCANDataConfig(string N, cTrameCAN T, byte size, byte P, float g, float o, bool signed, bool bigendian, byte transp)
            :base(N,T,size,P, g,o,signed,bigendian,cCANData.DataType.Type_Float)
        {
            name = N;
            Trame = T;
            taille=size;
            pos = P;
            gain = g;
            offset = o;
            isBigEndian = bigendian;
            isSigned = signed;
            alpha = transp;
            T.ListParam.Add(this);
        }

        /// <summary>
        /// Forces the next Valeur read to decode the frame again.
        /// </summary>
        public void SetUnConfigured()
        {
            isConfigured = false;
        }

        /// <summary>
        /// Inverse of Valeur, raw = (value - offset) / gain. Value 25 with gain 0.1 and offset -40
        /// gives 650. Convert rounds to the nearest integer and throws OverflowException when the
        /// raw value is outside the byte or ushort range (sbyte or short for a signed value, sent as
        /// its two's complement).
        /// </summary>
        public byte[] GetCANVal()
        {
            // Encodes valConfig whatever isConfigured says, so Valeur should have been set or read
            // first; otherwise the last cached value is what gets encoded.
            if (taille == 1)
            {
                return new byte[1] { isSigned ? (byte)Convert.ToSByte(valConfig /gain - offset/gain) : Convert.ToByte(valConfig /gain - offset/gain) };
            }
            else
            {
                byte[] bVal = new byte[2];
                // BitConverter gives the bytes in host order, low byte first on little-endian
                // machines, so reversing puts the high byte first for big-endian signals.
                bVal = isSigned ? BitConverter.GetBytes(Convert.ToInt16(valConfig /gain - offset/gain)) : BitConverter.GetBytes(Convert.ToUInt16(valConfig /gain - offset/gain));
                if(isBigEndian)
                {
                    Array.Reverse(bVal);
                }
                return bVal;
            }
        }
    }
}
