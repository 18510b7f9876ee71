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
    /// <summary>
    /// Holds the alert message table edited in the UI and moves it between XML files and the
    /// device's binary format.
    /// </summary>
    public class GalvozaAlertMsgTableViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<GalvozaAlertMsgVals> ListeAlertMsgTable { get; set; } = new ObservableCollection<GalvozaAlertMsgVals>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Serialization of the view model to save current configurations to an XML file
        /// </summary>
        public void SerializeAlertMsgTable(string filePathParam)
        {
            //Try to write XML file
            try
            {
                // A null or empty path writes nothing. Failures are only logged.
                if (filePathParam == null)
                    return;

                if (filePathParam.Equals(""))
                    return;

                StreamWriter w = new StreamWriter(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaAlertMsgVals>));

                //Call the Serialize method to save the object's state to the file.
                serializer.Serialize(w, ListeAlertMsgTable);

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
        public void LoadAlertMsgTable(string filePathParam)
        {
            //Try to load XML file            
            try
            {
                // A missing file or a null path leaves the current table untouched.
                if (!File.Exists(filePathParam))
                    return;

                StreamReader r = new StreamReader(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaAlertMsgVals>));

                // Assigns a new collection instance. On failure the previous table is kept.
                ListeAlertMsgTable = (ObservableCollection<GalvozaAlertMsgVals>)serializer.Deserialize(r);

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
            byte[] desc = new byte[64];
            byte[] desc2 = new byte[16];
            try
            {
                if (filePathParam == null)
                    return false;

                if (filePathParam.Equals(""))
                    return false;

                using (var fileStream = System.IO.File.Open(filePathParam + ".bin", System.IO.FileMode.Create))
                {
                    // Byte fields outside 0–255 and data fields outside the Int16 range throw
                    // OverflowException, and the export returns false.
                    var writer = new System.IO.BinaryWriter(fileStream, Encoding.UTF8);

                    //Write Magic word
                    writer.Write(0x504158);

                    //Write Version
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(desc2, 0);
                    writer.Write(desc2);
                    Array.Clear(desc2, 0, desc2.Length);

                    //Write Number of entries
                    writer.Write(ListeAlertMsgTable.Count);

                    //Write descriptors of bindID
                    foreach (GalvozaAlertMsgVals a in ListeAlertMsgTable)
                    {
                        //Alert Number
                        writer.Write(Convert.ToByte(a.Position));

                        //Number of Lines
                        writer.Write(Convert.ToByte(a.NbLines));

                        //Line 1 mode
                        writer.Write(Convert.ToByte(a.Line1Mode));

                        //Line 1 Volitile Description
                        Encoding.UTF8.GetBytes(a.Description).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Line 1 Data
                        writer.Write(Convert.ToInt16(a.Line1Data));

                        //Line 2 mode
                        writer.Write(Convert.ToByte(a.Line2Mode));

                        //Line 2 Volitile Description
                        Encoding.UTF8.GetBytes(a.Line2Description).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);

                        //Line 2 Data
                        writer.Write(Convert.ToInt16(a.Line2Data));

                        //Text Color
                        writer.Write(a.TextColor);

                        //Background mode
                        writer.Write(Convert.ToByte(a.BackColorMode));

                        //Background Color
                        writer.Write(a.BackColor);

                        //Blink Period
                        writer.Write(a.BlinkPeriod);
                    }
                    writer.Close();
                }

                return true;
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[GalvozaAlertMsgTableViewModel].ExportBinary() : " + exc.Message);
                return false;
            }
        }
    }
}
