/*
 * Keeps data channels grouped under integer keys, saves and loads them as XML, and packs every
 * channel into a flat binary export. Saving turns each dictionary entry into a GalvozaDicoItem,
 * with the key in id and the collection in value, under an "items" root element. Loading turns
 * that array back into a dictionary. The binary export drops the keys and writes the channels of
 * all groups as one list, preceded by their total count. All three methods catch and log their own
 * errors, and none returns a result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DashEditor.Model;
using System.Xml.Serialization;
using DashEditor.Utils;
using System.Security.Cryptography;

namespace DashEditor.ViewModel
{
    public class XapRTCMDataTableViewModel : INotifyPropertyChanged
    {
        private byte[] key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private byte[] iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private DESCryptoServiceProvider des = new DESCryptoServiceProvider();
    
    
    
        #region [Event]

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        
        #region [Accessors]

        /// <summary>
        /// XmlSerializer cannot serialize a Dictionary, so saving and loading convert it to and
        /// from a GalvozaDicoItem array.
        /// </summary>
        public Dictionary<int,ObservableCollection<GalvozaDataVals>>ListeRTCMDataTable { get; set; } = new Dictionary<int, ObservableCollection<GalvozaDataVals>>();

        #endregion
        public void SerializeDataTable(string filePathParam)
        {
            try
            {
                // A null or empty path returns without touching the disk.
                if (filePathParam == null) return;
                if (filePathParam.Equals("")) return;


                // The file is overwritten, not appended to. An empty dictionary still produces a
                // file with an empty "items" root.
                StreamWriter sw = new StreamWriter(filePathParam, false);

                var serializer = new XmlSerializer(typeof(GalvozaDicoItem[]),
                            new XmlRootAttribute { ElementName = "items" });

                serializer.Serialize(sw,
                    ListeRTCMDataTable.Select(kv => new GalvozaDicoItem { id = kv.Key, value = kv.Value }).ToArray());

                sw.Close();
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapCanConfigurationViewModel].SerializeCanConfiguration() : " + e.Message);
            }
        }

        public void LoadDataTable(string filePathParam)
        {
            try
            {
                if (filePathParam.Equals("")) return;


               StreamReader sr = new StreamReader(filePathParam, false);


                // The root name must match the "items" used when saving, or Deserialize throws and
                // the table is left unchanged.
                var serializer = new XmlSerializer(typeof(GalvozaDicoItem[]),
                            new XmlRootAttribute { ElementName = "items" });

               // ToDictionary throws ArgumentException if two items share an id; the exception is
               // caught and logged, and the previous table stays in place. On success the property
               // holds a new dictionary object.
               ListeRTCMDataTable = ((GalvozaDicoItem[])serializer.Deserialize(sr)).ToDictionary(i => i.id, i => i.value);
               sr.Close();

            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapCanConfigurationViewModel].LoadDataTable() : " + e.Message);
            }
        }

        /// <summary>
        /// Returns nothing, so a null or empty path and any exception both end the method with at
        /// most a log entry. A throw during writing leaves a partial .bin file behind.
        /// </summary>
        public void ExportBinary(string filePathParam)
        {
            // Names occupy a fixed 16 bytes, zero-padded; a longer channel name is cut to the
            // whole characters that fit.
            var string_buffer = new byte[16];


            try
            {
                //Write binary file
                if (filePathParam == null) return;
                if (filePathParam.Equals("")) return;
                
                // ".bin" is appended to the full path, and FileMode.Create overwrites any earlier
                // export with that name.
                using (FileStream fsWriter = File.Open(filePathParam + ".bin", FileMode.Create))
                {
                    var writer = new BinaryWriter(fsWriter, System.Text.Encoding.UTF8);

                    // Header
                    writer.Write(0x504058);
                    // Writing file name
                    System.Text.Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(string_buffer, 0);
                    // Unlike the channel names below, the export name is copied with CopyTo, which
                    // throws if it needs more than 16 UTF-8 bytes.
                    writer.Write(string_buffer);
                    Array.Clear(string_buffer, 0, string_buffer.Length);
                    //Get number of Messages
                    var cptMessage = 0;
                    //Loop Messages
                    foreach (var kv in ListeRTCMDataTable)
                    {
                        // The count written is the total number of rows across all groups, not the
                        // number of groups. For example, key 1 with three rows and key 2 with two
                        // rows give 5.
                        cptMessage += kv.Value.Count;
                    }

                    //Write Number of messages
                    writer.Write(cptMessage);
                    // Rows are written group after group in the dictionary's enumeration order,
                    // with no key or group boundary in the file. The reader therefore sees one
                    // flat list whose length matches the count above.
                    foreach (var kv in ListeRTCMDataTable)
                    {
                        //Loop messages
                        foreach (var item in kv.Value)
                        {
                            //Write Name
                            System.Text.Encoding.UTF8.GetEncoder().Convert(item.Name.ToCharArray(), 0, item.Name.Length, string_buffer, 0, string_buffer.Length, true, out _, out _, out _);
                            writer.Write(string_buffer);
                            Array.Clear(string_buffer, 0, string_buffer.Length);

                            //Write each value
                            writer.Write(item.Min);
                            writer.Write(item.Max);
                            writer.Write(item.ALVal);
                            writer.Write(item.WLVal);
                            writer.Write(item.WHVal);
                            writer.Write(item.ALHVal);
                            writer.Write(Convert.ToInt32(item.Sign));
                            writer.Write(item.IntPart);
                            writer.Write(item.FloatPart);
                            writer.Write(item.AL);
                            writer.Write(item.WL);
                            writer.Write(item.N);
                            writer.Write(item.WH);
                            writer.Write(item.AH);
                            writer.Write(Convert.ToInt32(item.SrcAlert));
                            writer.Write(item.TrigAlert);
                            writer.Write(item.DelayA);
                            writer.Write(item.TempoA);
                            writer.Write(item.PriorA);
                            writer.Write(Convert.ToInt32(item.DiagAL));
                            writer.Write(Convert.ToInt32(item.DiagWL));
                            writer.Write(Convert.ToInt32(item.DiagD));
                            writer.Write(Convert.ToInt32(item.DiagWH));
                            writer.Write(Convert.ToInt32(item.DiagAH));
                            writer.Write(Convert.ToInt32(item.ConvType));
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
                            writer.Write(Convert.ToInt32(item.OpenCanTrame));
                            writer.Write(Convert.ToInt32(item.OpenCanSize));
                            writer.Write(Convert.ToInt32(item.OpenCanSigned));
                            writer.Write(Convert.ToInt32(item.OpenCanOrder));
                            writer.Write(Convert.ToInt32(item.OpenCanMask));
                            writer.Write(Convert.ToInt32(item.OpenCanOffset));
                            writer.Write(Convert.ToInt32(item.PosMode));
                            writer.Write(Convert.ToInt32(item.OpenCanPos));
                            writer.Write(Convert.ToInt32(item.FreqAcq));
                            writer.Write(item.Arrondi);
                            writer.Write(item.FiltreFC);
                            // DataSource is written as its own value, not looked up as a code in a
                            // source list as the main data table export does.
                            writer.Write(Convert.ToInt32(item.DataSource));
                        }
                    }
                    writer.Close();
                }

            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapDataTableViewModel].ExportBinary() : " + e.Message);
            }
        }
    }
}
