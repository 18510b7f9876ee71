using DashEditor.Model;
using DashEditor.Model.Datas;
using DashEditor.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace DashEditor.ViewModel
{
    /// <summary>
    /// Holds the main data channel table. The XML save can be encrypted into a .galvoza file, and the
    /// binary export uses compact byte and ushort fields.
    /// </summary>
    public class XapDataTableViewModel : INotifyPropertyChanged
    {

        private byte[] key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private byte[] iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private DESCryptoServiceProvider des = new DESCryptoServiceProvider();


        #region [Event]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region [Accessors]

        public ObservableCollection<GalvozaDataVals> ListeDataTable { get; set; } = new ObservableCollection<GalvozaDataVals>();

        /// <summary>
        /// Used during export to turn each item's DataSource index into the device code.
        /// </summary>
        public XapListDataSourceItems DataSourceItems { get; set; } = new XapListDataSourceItems();
        #endregion

        /// <summary>
        /// Returns false on an empty path or failure. An encrypted save writes plain XML, encrypts
        /// it to .galvoza and then deletes the XML, so on success only the .galvoza remains. If encryption
        /// throws, the plain file stays.
        /// </summary>
        public bool SerializeDataTable(string filePathParam, bool isEncrypted)
        {
            try
            {
                if (filePathParam == null) return false;
                if (filePathParam.Equals("")) return false;

                StreamWriter sw = new StreamWriter(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaDataVals>));
                serializer.Serialize(sw, ListeDataTable);

                sw.Close();

                if (isEncrypted)
                {
                    // Only the extension changes. LoadDataTable builds the same name, so the pair
                    // still matches.
                    var filePathParamFinal = Path.ChangeExtension(filePathParam, ".galvoza");
                    GalvozaEncryption.EncryptFile(filePathParam, filePathParamFinal);
                    File.Delete(filePathParam);
                }

                return true;
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapCanConfigurationViewModel].SerializeCanConfiguration() : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The file pairs are handled as follows. When encrypted and a .galvoza exists, the .galvoza is
        /// decrypted, loaded, and the XML is then removed. When not encrypted and only a .galvoza
        /// exists, nothing is loaded. When both files exist, the plain XML is loaded and the .galvoza
        /// is deleted.
        /// </summary>
        public void LoadDataTable(string filePathParam, bool isEncrypted)
        {
            try
            {
                if (filePathParam.Equals("")) return;
                var filePathParamFinal = Path.ChangeExtension(filePathParam, ".galvoza");

                if(isEncrypted && File.Exists(filePathParamFinal))
                {
                    // The old plain copy is removed first, so the data loaded comes from the
                    // decrypted .galvoza.
                    File.Delete(filePathParam);
                    GalvozaEncryption.DecryptFile(filePathParamFinal, filePathParam);
                }
                else if (!isEncrypted && File.Exists(filePathParamFinal) && !File.Exists(filePathParam))
                {
                    return;
                }
                else if (File.Exists(filePathParamFinal) && File.Exists(filePathParam))
                {
                    // This branch is reached only on an unencrypted load. The plain file wins, and
                    // the .galvoza is discarded.
                    File.Delete(filePathParamFinal);
                }

                // If the plain file does not exist, this throws and is only logged, leaving the
                // table unchanged.
                StreamReader sr = new StreamReader(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaDataVals>));
                ListeDataTable = (ObservableCollection<GalvozaDataVals>)serializer.Deserialize(sr);

                sr.Close();

                // A plain file with no .galvoza beside it is the only copy, so it stays.
                if (isEncrypted && File.Exists(filePathParamFinal))
                {
                    File.Delete(filePathParam);
                }
                // This is true only on the encrypted path, since the unencrypted path has already
                // deleted the .galvoza. Afterwards no decrypted copy is left beside it.
                if ( File.Exists(filePathParamFinal))
                {
                    File.Delete(filePathParam);
                }
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapCanConfigurationViewModel].LoadDataTable() : " + e.Message);
            }
        }

        /// <summary>
        /// Returns false on an empty path or failure. The layout is a header int, a 16-byte name, a
        /// count, and then fixed-length records whose field widths differ from the RTCM export.
        /// </summary>
        public bool ExportBinary(string filePathParam)
        {
            var string_buffer = new byte[16]; //Size XAP32 filename

            try
            {
                //Write binary file
                if (filePathParam == null) return false;
                if (filePathParam.Equals("")) return false;

                using (FileStream fsWriter = File.Open(filePathParam + ".bin", FileMode.Create))
                {
                    var writer = new BinaryWriter(fsWriter, System.Text.Encoding.UTF8);

                    //Header
                    writer.Write(0x504058);
                    //Writing file name
                    System.Text.Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(string_buffer, 0);
                    writer.Write(string_buffer);
                    Array.Clear(string_buffer, 0, string_buffer.Length);

                    writer.Write(ListeDataTable.Count);

                    foreach (var item in ListeDataTable)
                    {
                        //Write each value
                        // A longer name is cut to the whole characters that fit in its 16 bytes.
                        System.Text.Encoding.UTF8.GetEncoder().Convert(item.Name.ToCharArray(), 0, item.Name.Length, string_buffer, 0, string_buffer.Length, true, out _, out _, out _);
                        writer.Write(string_buffer);
                        Array.Clear(string_buffer, 0, string_buffer.Length);

                        writer.Write(item.Min);
                        writer.Write(item.Max);
                        writer.Write(item.ALVal);
                        writer.Write(item.WLVal);
                        writer.Write(item.WHVal);
                        writer.Write(item.ALHVal);
                        // Every Convert.ToByte or Convert.ToUInt16 throws on an out-of-range
                        // value. That aborts the whole export and leaves a partial .bin.
                        writer.Write(Convert.ToByte(item.Sign));
                        writer.Write(Convert.ToByte(item.IntPart));
                        writer.Write(Convert.ToByte(item.FloatPart));
                        writer.Write(Convert.ToUInt16(item.ExtColor));
                        writer.Write(item.AL);
                        writer.Write(item.WL);
                        writer.Write(item.N);
                        writer.Write(item.WH);
                        writer.Write(item.AH);
                        writer.Write(item.Fault);
                        writer.Write(Convert.ToUInt16(item.SrcFault1));
                        writer.Write(item.FaultThreshold1);
                        writer.Write(Convert.ToByte(item.OpFault1));
                        writer.Write(Convert.ToUInt16(item.SrcFault2));
                        writer.Write(item.FaultThreshold2);
                        writer.Write(Convert.ToByte(item.OpFault2));
                        writer.Write(Convert.ToUInt16(item.SrcAlert));
                        writer.Write(item.TrigAlert);
                        writer.Write(Convert.ToByte(item.OpAlert));
                        writer.Write(Convert.ToUInt16(item.SrcAlert2));
                        writer.Write(item.TrigAlert2);
                        writer.Write(Convert.ToByte(item.OpAlert2));
                        writer.Write(Convert.ToUInt16(item.SrcAlert3));
                        writer.Write(item.TrigAlert3);
                        writer.Write(Convert.ToByte(item.OpAlert3));

                        writer.Write(item.DelayA);
                        writer.Write(item.TempoA);
                        writer.Write(Convert.ToUInt16(item.PriorA));
                        writer.Write(Convert.ToUInt16(item.DiagAL));
                        writer.Write(Convert.ToUInt16(item.DiagWL));
                        writer.Write(Convert.ToUInt16(item.DiagWH));
                        writer.Write(Convert.ToUInt16(item.DiagAH));
                        writer.Write(Convert.ToUInt16(item.DiagD));
                        writer.Write(Convert.ToByte(item.ConvType));
                        writer.Write(item.Gain);
                        writer.Write(item.Offset);
                        writer.Write(item.TrsholdX1);
                        writer.Write(item.TrsholdY1);
                        writer.Write(item.TrsholdX2);
                        writer.Write(item.TrsholdY2);
                        writer.Write(item.TrsholdX3);
                        writer.Write(item.TrsholdY3);
                        writer.Write(item.TrsholdX4);
                        writer.Write(item.TrsholdY4);
                        writer.Write(item.TrsholdX5);
                        writer.Write(item.TrsholdY5);
                        writer.Write(item.TrsholdX6);
                        writer.Write(item.TrsholdY6);
                        writer.Write(Convert.ToByte(item.OpenCanTrame));
                        writer.Write(Convert.ToByte(item.OpenCanSize));
                        writer.Write(Convert.ToByte(item.OpenCanSigned));
                        writer.Write(Convert.ToByte(item.OpenCanOrder));
                        // OpenCanMask stays 4 bytes wide, unlike the neighbouring one-byte CAN
                        // fields.
                        writer.Write(Convert.ToInt32(item.OpenCanMask));
                        writer.Write(Convert.ToByte(item.OpenCanOffset));
                        writer.Write(Convert.ToByte(item.PosMode));
                        writer.Write(Convert.ToByte(item.OpenCanPos));
                        writer.Write(Convert.ToByte(item.FreqAcq));
                        writer.Write(Convert.ToByte(item.Arrondi));
                        writer.Write(item.FiltreFC);
                        try
                        {
                            // DataSource is an index into the source list, and the device receives
                            // that entry's Code, not the index.
                            writer.Write(Convert.ToUInt16(DataSourceItems.ListDataSourceItems[item.DataSource].Code));
                        }
                        catch (Exception)
                        {
                            // Any lookup failure writes code 0, which keeps the record length
                            // intact so the export can continue.
                            writer.Write(Convert.ToUInt16(0));
                        }
                        writer.Write(Convert.ToUInt16(item.Mx0));
                        writer.Write(Convert.ToUInt16(item.Mx1));
                        writer.Write(Convert.ToUInt16(item.Mx2));
                        writer.Write(Convert.ToUInt16(item.Mx3));
                        writer.Write(Convert.ToUInt16(item.Mx4));
                        writer.Write(Convert.ToUInt16(item.Mx5));
                        writer.Write(Convert.ToUInt16(item.Mx6));
                        writer.Write(Convert.ToUInt16(item.Mx7));
                        // EnumSrc is the last byte of each record, so a new field added here
                        // changes the record size the reader expects.
                        writer.Write(Convert.ToByte(item.EnumSrc));
                    }

                    writer.Close();
                }

                return true;
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapDataTableViewModel].ExportBinary() : " + e.Message);
                return false;
            }
        }
    }
}
