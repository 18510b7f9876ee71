/*
 * Keeps the diagnostic table as an observable collection and moves it between two forms: an XML
 * file read and written with XmlSerializer, and a packed binary export. SerializeDiagTable and
 * LoadDiagTable are a matching pair over the same path. ExportBinary writes to the given path with
 * ".bin" appended and never reads anything back. Each method catches and logs its own exceptions,
 * so a caller learns of a failure only through ExportBinary's false result.
 */
using DashEditor.Model;
using DashEditor.Utils;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace DashEditor.ViewModel
{
    public class XapDiagTableViewModel : INotifyPropertyChanged
    {
        #region [Event]

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region [Accessors]

        public ObservableCollection<GalvozaDiagVals> ListeDiagTable { get; set; } = new ObservableCollection<GalvozaDiagVals>();

        #endregion

        public void SerializeDiagTable(string filePathParam)
        {
            try
            {
                if (filePathParam == null) return;
                if (filePathParam.Equals("")) return;
                
                StreamWriter sw = new StreamWriter(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaDiagVals>));
                serializer.Serialize(sw, ListeDiagTable);

                sw.Close();

            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapDiagTableViewModel].SerializeDiagTable() : " + e.Message);
            }
        }

        public void LoadDiagTable(string filePathParam)
        {
            try
            {
                // File.Exists is false for a null, empty or missing path, so in those cases the
                // current table is kept rather than cleared.
                if (!File.Exists(filePathParam))
                    return;
                
                StreamReader sr = new StreamReader(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaDiagVals>));
                // The property is replaced by a new collection instance, so anything still holding
                // the previous instance keeps the old rows.
                ListeDiagTable = (ObservableCollection<GalvozaDiagVals>)serializer.Deserialize(sr);
                
                sr.Close();

            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapDiagTableViewModel].LoadDiagTable() : " + e.Message);
            }
        }
        
        public bool ExportBinary(string filePathParam)
        {
            // Each description goes into a fixed 64-byte field, which the Array.Clear after each
            // write leaves zero-padded. Text longer than 64 UTF-8 bytes makes CopyTo throw, which
            // ends the export with false after part of the file has been written.
            var data_buffer = new Byte[64];
            var string_buffer = new byte[16];

            try
            {
                //Write binary file
                if (filePathParam == null) return false;
                if (filePathParam.Equals("")) return false;

                // FileMode.Create truncates an existing file, so a path "diag" becomes "diag.bin"
                // and any earlier export of that name is overwritten.
                using (FileStream fsWriter = File.Open(filePathParam + ".bin", FileMode.Create))
                {
                    var writer = new BinaryWriter(fsWriter, Encoding.UTF8);

                    //Header
                    writer.Write(0x504058);
                    //XAP filename
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(string_buffer, 0);
                    writer.Write(string_buffer);
                    Array.Clear(string_buffer, 0, string_buffer.Length);

                    // The count is a four-byte int, followed by one record per row in collection
                    // order.
                    writer.Write(ListeDiagTable.Count);

                    foreach (var item in ListeDiagTable)
                    {
                        //Write each value
                        writer.Write(Convert.ToByte(item.Position));
                        // Convert.ToByte throws OverflowException for values outside 0 to 255, and
                        // Convert.ToInt16 does so outside its own range, so one out-of-range row
                        // aborts the whole export.
                        writer.Write(Convert.ToByte(item.NbLines));
                   
                        writer.Write(Convert.ToByte(item.Line1Mode));
                        Encoding.UTF8.GetBytes(item.Description).CopyTo(data_buffer, 0);
                        writer.Write(data_buffer);
                        Array.Clear(data_buffer, 0, data_buffer.Length);
                        writer.Write(Convert.ToInt16(item.Line1Data));

                        writer.Write(Convert.ToByte(item.Line2Mode));
                        Encoding.UTF8.GetBytes(item.Line2Description).CopyTo(data_buffer, 0);
                        writer.Write(data_buffer);
                        Array.Clear(data_buffer, 0, data_buffer.Length);
                        writer.Write(Convert.ToInt16(item.Line2Data));

                        writer.Write(item.TextColor);
                        writer.Write(Convert.ToByte(item.BackColorMode));
                        writer.Write(item.BackColor);

                        writer.Write(item.BlinkPeriod);
                        writer.Write(item.Mask);
                        writer.Write(Convert.ToInt16(item.Channel));

                        writer.Write(Convert.ToInt16(item.Priority));
                    }

                    writer.Close();
                }

                return true;
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapDiagTableViewModel].ExportBinary() : " + e.Message);
                return false;
            }
        }

    }
}
