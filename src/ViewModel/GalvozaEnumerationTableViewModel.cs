/*
 * Keeps a table of enumeration entries, each with ten value and text pairs, saves and reloads it
 * as XML, and exports it to a fixed-layout binary file. Loading replaces the collection with a new
 * instance. ExportBinary writes a magic word, a 16-byte version field and the entry count, then
 * each entry's ten pairs, with every text padded to 16 bytes. Save and load log and swallow their
 * failures; only the export reports success, as a bool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using DashEditor.Model;
using DashEditor.Utils;

namespace DashEditor.ViewModel
{
    public class GalvozaEnumerationTableViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// LoadEnumerationTable reassigns this property, and the order of its entries is the order
        /// ExportBinary writes.
        /// </summary>
        public ObservableCollection<GalvozaEnumerationVals> ListeEnumerationTable { get; set; } = new ObservableCollection<GalvozaEnumerationVals>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Serialization of the view model to save current configurations to an XML file
        /// </summary>
        public void SerializeEnumerationTable(string filePathParam)
        {
            //Try to write XML file
            try
            {
                if (filePathParam == null)
                    return;

                if (filePathParam.Equals(""))
                    return;

                // The false argument overwrites any existing file.
                StreamWriter w = new StreamWriter(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaEnumerationVals>));

                //Call the Serialize method to save the object's state to the file.
                serializer.Serialize(w, ListeEnumerationTable);

                //Close the file.
                w.Close();
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[GalvozaAlertMsgTableViewModel].SerializeAlertMsgTable() : " + exc.Message);
                return;
            }
        }


        /// <summary>
        /// Loads down to upload the desired configuration
        /// </summary>
        public void LoadEnumerationTable(string filePathParam)
        {
            //Try to load XML file            
            try
            {
                // A null or missing path loads nothing and leaves the current table in place.
                if (!File.Exists(filePathParam))
                    return;

                StreamReader r = new StreamReader(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaEnumerationVals>));

                // A file whose root does not match this collection type throws here, and the
                // existing table is kept.
                ListeEnumerationTable = (ObservableCollection<GalvozaEnumerationVals>)serializer.Deserialize(r);

                //Close the file
                r.Close();
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[GalvozaAlertMsgTableViewModel].LoadAlertMsgTable() : " + exc.Message);
                return;
            }
        }


        /// <summary>
        /// Exports binary version of galvoza data with specified File parameters
        /// </summary>
        /// <param name="filePathParam"></param>
        public bool ExportBinary(string filePathParam)
        {
            // Each text field is 16 bytes: "Low" becomes 3 bytes followed by 13 zeros. A text
            // longer than 16 UTF-8 bytes, or a null text, throws, and the export returns false.
            byte[] desc = new byte[16];
            // Version field, filled from GalvozaPath.GALVOZA_EXPORT with the same zero padding and
            // 16-byte limit.
            byte[] desc2 = new byte[16];
            try
            {
                if (filePathParam == null)
                    return false;

                if (filePathParam.Equals(""))
                    return false;

                // ".bin" is appended to the given path, so "out\enums" produces "out\enums.bin",
                // and FileMode.Create overwrites an existing file.
                using (var fileStream = System.IO.File.Open(filePathParam + ".bin", System.IO.FileMode.Create))
                {
                    // The magic word and the count are 4-byte little-endian ints. Each Value field
                    // is written at the width of its own declared type, which sets the record
                    // size.
                    var writer = new System.IO.BinaryWriter(fileStream, Encoding.UTF8);

                    //Write Magic word
                    writer.Write(0x504158);

                    //Write Version
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(desc2, 0);
                    writer.Write(desc2);
                    Array.Clear(desc2, 0, desc2.Length);

                    //Write Number of entries
                    writer.Write(ListeEnumerationTable.Count);

                    //Write descriptors of bindID
                    foreach (GalvozaEnumerationVals e in ListeEnumerationTable)
                    {
                        //Value1
                        writer.Write(e.Value1);
                        // Each pair is its value followed by its 16-byte text, always in order
                        // from 1 to 10.
                        Encoding.UTF8.GetBytes(e.Text1).CopyTo(desc, 0);
                        writer.Write(desc);
                        // Clearing after every text keeps bytes from a longer earlier text out of
                        // a shorter later one.
                        Array.Clear(desc, 0, desc.Length);

                        //Value2
                        writer.Write(e.Value2);
                        Encoding.UTF8.GetBytes(e.Text2).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Value3
                        writer.Write(e.Value3);
                        Encoding.UTF8.GetBytes(e.Text3).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Value4
                        writer.Write(e.Value4);
                        Encoding.UTF8.GetBytes(e.Text4).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Value5
                        writer.Write(e.Value5);
                        Encoding.UTF8.GetBytes(e.Text5).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Value6
                        writer.Write(e.Value6);
                        Encoding.UTF8.GetBytes(e.Text6).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Value7
                        writer.Write(e.Value7);
                        Encoding.UTF8.GetBytes(e.Text7).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Value8
                        writer.Write(e.Value8);
                        Encoding.UTF8.GetBytes(e.Text8).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Value9
                        writer.Write(e.Value9);
                        Encoding.UTF8.GetBytes(e.Text9).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Value10
                        writer.Write(e.Value10);
                        Encoding.UTF8.GetBytes(e.Text10).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);
                    }
                    writer.Close();
                }

                // True means the whole file was written and closed.
                return true;
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[GalvozaAlertMsgTableViewModel].ExportBinary() : " + exc.Message);
                // On false, a partly written .bin may remain, because the file is created before
                // the field that fails.
                return false;
            }
        }
    }
}
