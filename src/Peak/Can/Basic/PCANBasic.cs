using System;
using System.Runtime.InteropServices;

namespace Peak.Can.Basic
{
    #region Type Definitions

    /// <summary>
    /// Represents a PCAN-Basic message
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TPCANMsg
    {
        /// <summary>
        /// The 11/29-bit message identifier
        /// </summary>
        public uint ID;
        /// <summary>
        /// The type of the message
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public TPCANMessageType MSGTYPE;
        /// <summary>
        /// The data length code (DLC) of the message
        /// </summary>
        public byte LEN;
        /// <summary>
        /// The data of the message
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
        public byte[] DATA;
    };

    /// <summary>
    /// Represents a timestamp of a received PCAN-Basic CAN message
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TPCANTimestamp
    {
        /// <summary>
        /// Base-value: milliseconds: 0.. 2^32-1
        /// </summary>
        public UInt32 millis;
        /// <summary>
        ///  Roll-arounds of millis
        /// </summary>
        public UInt16 millis_overflow;
        /// <summary>
        /// Microseconds: 0..999
        /// </summary>
        public UInt16 micros;
    };

    /// <summary>
    /// Represents a PCAN-Basic FD message
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TPCANMsgFD
    {
        /// <summary>
        /// The 11/29-bit message identifier
        /// </summary>
        public uint ID;

        /// <summary>
        /// The type of the message
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public TPCANMessageType MSGTYPE;

        /// <summary>
        /// The Data Length Code of the message
        /// </summary>
        public byte DLC;

        /// <summary>
        /// The data of the message
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] DATA;
    };

    #endregion

    #region Enumaration Data Types

    /// <summary>
    /// Represents the type of PCAN hardware to be initialized
    /// </summary>
    public enum TPCANType : byte
    {
        /// <summary>
        /// PCAN-ISA, 82C200
        /// </summary>
        PCAN_TYPE_ISA = 0x01,

        /// <summary>
        /// PCAN-ISA, 82C200 and SJA1000
        /// </summary>
        PCAN_TYPE_ISA_SJA = 0x09,

        /// <summary>
        /// PCAN-ISA, SJA1000
        /// </summary>
        PCAN_TYPE_ISA_PHYTEC = 0x04,

        /// <summary>
        /// PCAN-Dongle, 82C200
        /// </summary>
        PCAN_TYPE_DNG = 0x02,

        /// <summary>
        /// PCAN-Dongle, 82C200 (Fast-Dongle)
        /// </summary>
        PCAN_TYPE_DNG_EPP = 0x03,

        /// <summary>
        /// PCAN-Dongle, SJA1000
        /// </summary>
        PCAN_TYPE_DNG_SJA = 0x05,

        /// <summary>
        /// PCAN-Dongle, SJA1000 (Fast-Dongle)
        /// </summary>
        PCAN_TYPE_DNG_SJA_EPP = 0x06
    };

    /// <summary>
    /// Represents PCAN operation modes.
    /// Currently, only standard and extended frames modes are used.
    /// </summary>
    public enum TPCANMode : byte
    {
        /// <summary>
        /// Communication in Standard mode (11 bits identifier)
        /// </summary>
        PCAN_MODE_STANDARD = 0x00,

        /// <summary>
        /// Communication in Extended mode (29 bits identifier)
        /// </summary>
        PCAN_MODE_EXTENDED = 0x02
    }

    /// <summary>
    /// Represents the type of a PCAN message
    /// </summary>
    [Flags]
    public enum TPCANMessageType : byte
    {
        /// <summary>
        /// The PCAN message is a CAN Extended Frame (29-bit identifier)
        /// </summary>
        PCAN_MESSAGE_EXTENDED = 0x02,
    }

    /// <summary>
    /// Represents a PCAN status/error code
    /// </summary>
    [Flags]
    public enum TPCANStatus : UInt32
    {
        /// <summary>
        /// No error
        /// </summary>
        PCAN_ERROR_OK = 0x00000,
        /// <summary>
        /// Receive queue is empty
        /// </summary>
        PCAN_ERROR_QRCVEMPTY = 0x00020,
        /// <summary>
        /// Channel is not initialized (or already initialized)
        /// </summary>
        PCAN_ERROR_INITIALIZE = 0x4000000,
    }

    /// <summary>
    /// Represents a PCAN Baud rate register value
    /// </summary>
    public enum TPCANBaudrate : UInt16
    {
        /// <summary>
        /// 1 MBit/s
        /// </summary>
        PCAN_BAUD_1M = 0x0014,
        /// <summary>
        /// 800 kBit/s
        /// </summary>
        PCAN_BAUD_800K = 0x0016,
        /// <summary>
        /// 500 kBit/s
        /// </summary>
        PCAN_BAUD_500K = 0x001C,
        /// <summary>
        /// 250 kBit/s
        /// </summary>
        PCAN_BAUD_250K = 0x011C,
        /// <summary>
        /// 125 kBit/s
        /// </summary>
        PCAN_BAUD_125K = 0x031C,
        /// <summary>
        /// 100 kBit/s
        /// </summary>
        PCAN_BAUD_100K = 0x432F,
        /// <summary>
        /// 50 kBit/s
        /// </summary>
        PCAN_BAUD_50K = 0x472F,
        /// <summary>
        /// 20 kBit/s
        /// </summary>
        PCAN_BAUD_20K = 0x532F,
    }

    #endregion
}
