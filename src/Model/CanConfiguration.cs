/*
 * Defines the option sets behind the CAN settings and CanConfiguration, which holds the bus
 * settings and seven record lists. ExportBinary writes them to one binary file in a fixed order:
 * the settings first, then each list as a count followed by one record per item. The byte layout
 * therefore depends entirely on the order of the Write calls, so moving, adding or removing a
 * Write changes the file format. Hex converts the hexadecimal text columns: the base address, the
 * TX table masks and the request bytes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using DashEditor.Utils;

namespace DashEditor.Model
{
    /// <summary>
    /// The order matters because Speed holds the member index and the test window uses
    /// cXAPCAN.Baudrates[Speed], which lists the same speeds in the same order. Inserting or
    /// reordering a member changes the bus speed that is used.
    /// </summary>
    public enum eCanSpeed { CanSpeed_1000K, CanSpeed_800K, CanSpeed_500K, CanSpeed_250K, CanSpeed_125K, CanSpeed_100K, CanSpeed_50K, CanSpeed_20K }
    public enum eCanLedMode { _Standard, _Compact }
    public enum eCan_TableTxSource { Actual, Min, Max }
    public enum eCan_Tx_Size { Size_8, Size_16, Size_32, Size_32Float }
    public enum eCan_Tx_Position { Pos_0, Pos_1, Pos_2, Pos_3, Pos_4, Pos_5, Pos_6, Pos_7 }
    /// <summary>
    /// Each member Shift_n has the value n, so the int the export writes for a shift is the shift
    /// count itself.
    /// </summary>
    public enum eCan_Tx_Shift
    {
        Shift_0, Shift_1, Shift_2, Shift_3, Shift_4, Shift_5, Shift_6, Shift_7, Shift_8, Shift_9, Shift_10,
        Shift_11, Shift_12, Shift_13, Shift_14, Shift_15, Shift_16, Shift_17, Shift_18, Shift_19, Shift_20,
        Shift_21, Shift_22, Shift_23, Shift_24, Shift_25, Shift_26, Shift_27, Shift_28, Shift_29, Shift_30, Shift_31
    }
    public enum eCan_Tx_Shift_Dir { To_msb, To_lsb }
    public enum eCan_Tx_MaskOperator { AND, OR }

    /// <summary>
    /// CAN bus configuration of a configuration, saved as &lt;name&gt;.xml by XmlSerializer. The
    /// ushort settings hold the keys of the editors' combos (eCanSpeed, eOrder, eCanLedMode, data
    /// channel index with OFF at 0).
    /// </summary>
    public class CanConfiguration
    {
        public ushort Speed { get; set; }
        /// <summary>
        /// The export reads this as decimal text, so empty text is written as 0 and text that is
        /// not a number makes the export fail and return false.
        /// </summary>
        public string Multiplexing { get; set; } = "";
        public ushort Alignment { get; set; }
        public int Period { get; set; }
        /// <summary>
        /// Stored as hexadecimal text and converted through Hex when exported.
        /// </summary>
        public string BaseCanAddress { get; set; } = "";
        public bool CanIsExtended { get; set; }
        public ushort LedCanMode { get; set; }

        // Options page: acquisition trigger and file, diagnostic display, lap timer.
        public ushort TrigChannel { get; set; }
        public float TrigChannelValue { get; set; }
        public string FilePath { get; set; } = "";
        public ushort DiagDispSrc { get; set; }
        public float DiagDispTreshold { get; set; }
        public ushort DiagGalvoza { get; set; }
        public ushort STAct { get; set; }
        public float STLapStart { get; set; }

        public ObservableCollection<GalvozaRxFrame> ListeRxFrames { get; set; } = new ObservableCollection<GalvozaRxFrame>();
        public ObservableCollection<GalvozaTxFrame> ListeTxFrames { get; set; } = new ObservableCollection<GalvozaTxFrame>();
        public ObservableCollection<GalvozaTxTable> ListeTxTable { get; set; } = new ObservableCollection<GalvozaTxTable>();
        public ObservableCollection<GalvozaRequest> ListeRequests { get; set; } = new ObservableCollection<GalvozaRequest>();
        public ObservableCollection<GalvozaGear> ListeGears { get; set; } = new ObservableCollection<GalvozaGear>();
        public ObservableCollection<GalvozaBindValue> ListeBindValues { get; set; } = new ObservableCollection<GalvozaBindValue>();
        public ObservableCollection<GalvozaAction> ListeActions { get; set; } = new ObservableCollection<GalvozaAction>();

        /// <summary>
        /// Hexadecimal text as the grids hold it ("18FF10"); empty text is 0.
        /// </summary>
        internal static uint Hex(string text)
        {
            // For example, "18FF10" gives 1638160, and null or "" gives 0. Characters that are not
            // hex digits throw, and so does text too large for 32 bits.
            return string.IsNullOrEmpty(text) ? 0 : Convert.ToUInt32(text, 16);
        }

        /// <summary>
        /// Writes folderPathParam + "CanConfig.bin": magic, 16-byte version, the settings as ints
        /// (floats for the three values), the 64-byte file path, then each list as a count and
        /// fixed records. Returns false on an empty path or any exception.
        /// </summary>
        public bool ExportBinary(string folderPathParam)
        {
            // This 16-byte buffer is reused for the version and for every action name. It is
            // cleared after each use, so a shorter name does not carry over the trailing bytes of
            // the one before it.
            byte[] desc = new byte[16];
            // FilePath is zero-padded to 64 bytes. A path longer than 64 UTF-8 bytes makes CopyTo
            // throw, and the export returns false.
            byte[] path = new byte[64];
            try
            {
                if (folderPathParam == null)
                    return false;
                if (folderPathParam.Equals(""))
                    return false;

                // The folder path is concatenated as is, so it must end with a separator.
                using (var fileStream = File.Open(folderPathParam + "CanConfig.bin", FileMode.Create))
                {
                    var writer = new BinaryWriter(fileStream, Encoding.UTF8);

                    //Write Magic word
                    writer.Write(0x504158);

                    //Write Version
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(desc, 0);
                    writer.Write(desc);
                    Array.Clear(desc, 0, desc.Length);

                    //Write settings
                    writer.Write((int)Speed);
                    // The value is parsed as decimal, not hex. For example, "12" is written as 12.
                    writer.Write(string.IsNullOrEmpty(Multiplexing) ? 0 : Convert.ToInt32(Multiplexing));
                    writer.Write((int)Alignment);
                    writer.Write(Period);
                    // The address is parsed as hex and then written as a 4-byte int.
                    writer.Write((int)Hex(BaseCanAddress));
                    writer.Write(Convert.ToInt32(CanIsExtended));
                    writer.Write((int)LedCanMode);
                    writer.Write((int)TrigChannel);
                    // Each of the three float settings is written as a 4-byte single.
                    writer.Write(TrigChannelValue);
                    Encoding.UTF8.GetBytes(FilePath ?? "").CopyTo(path, 0);
                    writer.Write(path);
                    writer.Write((int)DiagDispSrc);
                    writer.Write(DiagDispTreshold);
                    writer.Write((int)DiagGalvoza);
                    writer.Write((int)STAct);
                    writer.Write(STLapStart);

                    //Write RX frames
                    writer.Write(ListeRxFrames.Count);
                    // An RX frame record consists of its ID only.
                    foreach (GalvozaRxFrame rx in ListeRxFrames)
                    {
                        writer.Write(rx.IntegerID);
                    }

                    //Write TX frames
                    writer.Write(ListeTxFrames.Count);
                    // Each TX record has eight values, from ID to DataOrder, followed by 14
                    // destination flags, always in this order.
                    foreach (GalvozaTxFrame tx in ListeTxFrames)
                    {
                        writer.Write(tx.IntegerID);
                        writer.Write(Convert.ToInt32(tx.IsExtended));
                        writer.Write((int)tx.Channel01);
                        writer.Write((int)tx.Channel02);
                        writer.Write((int)tx.Channel03);
                        writer.Write((int)tx.Channel04);
                        writer.Write((int)tx.Frequency);
                        writer.Write((int)tx.DataOrder);
                        // Each destination flag is written as an int, 1 for set and 0 for not set.
                        foreach (bool dest in new[] { tx.Dest1, tx.Dest2, tx.Dest3, tx.Dest4, tx.Dest5, tx.Dest6, tx.Dest7,
                                                      tx.Dest8, tx.Dest9, tx.Dest10, tx.Dest11, tx.Dest12, tx.Dest13, tx.Dest14 })
                        {
                            writer.Write(Convert.ToInt32(dest));
                        }
                    }

                    //Write TX table
                    writer.Write(ListeTxTable.Count);
                    foreach (GalvozaTxTable t in ListeTxTable)
                    {
                        writer.Write((int)t.IDTx);
                        writer.Write((int)t.Data);
                        writer.Write((int)t.Source);
                        writer.Write((int)t.Pos);
                        writer.Write((int)t.Size);
                        writer.Write((int)t.Shift);
                        writer.Write((int)t.Shift_Dir);
                        writer.Write((int)t.MaskOperator);
                        // The mask is written as the uint that Hex returns, with no cast.
                        writer.Write(Hex(t.Mask));
                    }

                    //Write requests
                    writer.Write(ListeRequests.Count);
                    foreach (GalvozaRequest r in ListeRequests)
                    {
                        writer.Write(r.IntegerID);
                        writer.Write(Convert.ToInt32(r.isExtended));
                        foreach (string b in new[] { r.B0, r.B1, r.B2, r.B3, r.B4, r.B5, r.B6, r.B7 })
                        {
                            // Only the low byte of each request byte is kept: "1FF" is written as
                            // 0xFF, and empty text is written as 0.
                            writer.Write((byte)Hex(b));
                        }
                        writer.Write((int)r.Freq);
                        writer.Write((int)r.Length);
                        writer.Write((int)r.DataAck);
                    }

                    //Write gears
                    writer.Write(ListeGears.Count);
                    foreach (GalvozaGear g in ListeGears)
                    {
                        writer.Write(g.ValueBytes);
                        writer.Write((byte)g.Display);
                    }

                    //Write bind values
                    writer.Write(ListeBindValues.Count);
                    foreach (GalvozaBindValue v in ListeBindValues)
                    {
                        writer.Write(v.BindIDBytes);
                        writer.Write((int)v.Channel);
                    }

                    //Write actions
                    writer.Write(ListeActions.Count);
                    foreach (GalvozaAction a in ListeActions)
                    {
                        // An action name longer than 16 UTF-8 bytes, or a null name, throws. The
                        // whole export then returns false, and the file is left partly written.
                        Encoding.UTF8.GetBytes(a.Name).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);
                        writer.Write((int)a.Channel);
                    }

                    // Closing the writer flushes the buffered bytes before the using block
                    // disposes the stream.
                    writer.Close();
                }
                return true;
            }
            catch (Exception exc)
            {
                GalvozaLogger.Log("[CanConfiguration].ExportBinary() : " + exc.Message);
                return false;
            }
        }
    }
}
