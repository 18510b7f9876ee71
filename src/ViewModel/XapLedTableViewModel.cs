/*
 * Keeps three tables, for LEDs, buttons and LED activation parameters, as observable collections
 * and stores them as three XML files that share one base name. SerializeLedTable and LoadLedTable
 * derive the two extra file names from the given path, so the files must stay side by side.
 * ExportBinary packs all three tables into a single ".bin" file in the order LEDs, activation
 * parameters, buttons. Each method catches and logs its own exceptions, and only ExportBinary
 * reports a failure, by returning false.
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
    public class XapLedTableViewModel : INotifyPropertyChanged
    {
        #region [Event]

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region [Accessors]

        public ObservableCollection<GalvozaLedVals> ListeLedTable { get; set; } = new ObservableCollection<GalvozaLedVals>();
        public ObservableCollection<GalvozaLedVals> ListeButtonTable { get; set; } = new ObservableCollection<GalvozaLedVals>();
        public ObservableCollection<GalvozaLedActivationParam> ListeLedActivationTable { get; set; } = new ObservableCollection<GalvozaLedActivationParam>();
        #endregion

        public void SerializeLedTable(string filePathParam)
        {
            try
            {
                if (filePathParam == null) return;
                if (filePathParam.Equals("")) return;

                //Serialize Led Table
                StreamWriter sw = new StreamWriter(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaLedVals>));
                serializer.Serialize(sw, ListeLedTable);

                sw.Close();

                //Serialize Button Table
                string names_append = Path.ChangeExtension(filePathParam, null);

                // Path.ChangeExtension with null strips the extension, so "leds.xml" gives "leds".
                // The button table then goes to "leds_b.xml" and the activation table to
                // "leds_Led_Act.xml".
                StreamWriter swB = new StreamWriter(names_append + "_b.xml", false);

                XmlSerializer serializerB = new XmlSerializer(typeof(ObservableCollection<GalvozaLedVals>));
                serializerB.Serialize(swB, ListeButtonTable);

                swB.Close();

                //Serialize Led Activation Table
                StreamWriter swC = new StreamWriter(names_append + "_Led_Act.xml", false);

                // If an earlier write throws, the later files are not written, so a failed save
                // can leave files from two different saves side by side.
                XmlSerializer serializerC = new XmlSerializer(typeof(ObservableCollection<GalvozaLedActivationParam>));
                serializerC.Serialize(swC, ListeLedActivationTable);

                swC.Close();
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapLedTableViewModel].SerializeLedTable() : " + e.Message);
            }
        }

        public void LoadLedTable(string filePathParam)
        {
            try
            {
                // Only the main file's existence is checked. A null, empty or missing path keeps
                // all three tables as they are.
                if (!File.Exists(filePathParam))
                    return;

                //Load Led Table

                StreamReader sr = new StreamReader(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaLedVals>));
                ListeLedTable = (ObservableCollection<GalvozaLedVals>)serializer.Deserialize(sr);

                sr.Close();

                //Load Button Table
                string names_append = Path.ChangeExtension(filePathParam, null);

                // The button file is required. If it is absent, StreamReader throws and the error
                // is logged; by then the LED table has already been replaced, while the button and
                // activation tables keep their old contents.
                StreamReader srB = new StreamReader(names_append + "_b.xml", false);

                XmlSerializer serializerB = new XmlSerializer(typeof(ObservableCollection<GalvozaLedVals>));
                ListeButtonTable = (ObservableCollection<GalvozaLedVals>)serializerB.Deserialize(srB);

                srB.Close();

                //Load Led Activation Table
                if (!File.Exists(names_append + "_Led_Act.xml"))
                {
                    // A missing activation file counts as an empty table. Clear empties the
                    // existing collection in place rather than assigning a new one, unlike the
                    // loads above.
                    ListeLedActivationTable.Clear();
                    return;
                }

                StreamReader srC = new StreamReader(names_append + "_Led_Act.xml", false);

                XmlSerializer serializerC = new XmlSerializer(typeof(ObservableCollection<GalvozaLedActivationParam>));
                ListeLedActivationTable = (ObservableCollection<GalvozaLedActivationParam>)serializerC.Deserialize(srC);

                srC.Close();

            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapLedTableViewModel].LoadLedTable() : " + e.Message);
            }
        }

        public bool ExportBinary(string filePathParam)
        {
            try
            {
                //Write binary file
                if (filePathParam == null) return false;
                if (filePathParam.Equals("")) return false;

                // Holds the export name in a fixed 16-byte field, zero-padded. A name longer than
                // 16 UTF-8 bytes makes CopyTo throw, and the export returns false.
                var string_buffer = new byte[16];//Taille nom xap32

                // The ".bin" suffix is appended to the whole path, so "leds.xml" would export to
                // "leds.xml.bin".
                using (FileStream fsWriter = File.Open(filePathParam + ".bin", FileMode.Create))
                {
                    var writer = new BinaryWriter(fsWriter, Encoding.UTF8);

                    //Header
                    writer.Write(0x504058);
                    //Nom fichier Xap
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(string_buffer, 0);
                    writer.Write(string_buffer);
                    Array.Clear(string_buffer, 0, string_buffer.Length);

                    // Each table is written as a four-byte count followed by its records. A reader
                    // must take the tables in this order: LEDs, then activation parameters, then
                    // buttons.
                    writer.Write(ListeLedTable.Count);

                    foreach (var item in ListeLedTable)
                    {
                        //Write each value
                        writer.Write(item.Type);
                        // Convert.ToInt32 fixes each binding at four bytes, whatever the
                        // property's own type.
                        writer.Write(Convert.ToInt32(item.BindingData));
                        writer.Write(Convert.ToInt32(item.BindingDiag));
                        writer.Write(Convert.ToInt32(item.BindingMsg));
                        writer.Write(item.Trigger1);
                        writer.Write(item.Trigger2);
                        writer.Write(item.ColorT0);
                        writer.Write(item.ColorT1);
                        writer.Write(item.ColorT2);
                        writer.Write(Convert.ToInt32(item.BlinkPeriod));
                        writer.Write(item.BlinkTreshold);
                        // Priority and ActParam take two bytes each. Convert.ToUInt16 throws
                        // OverflowException for negative values or values above 65535, which ends
                        // the export.
                        writer.Write(Convert.ToUInt16(item.Priority));
                        writer.Write(Convert.ToUInt16(item.ActParam));
                    }

                    writer.Write(ListeLedActivationTable.Count);

                    foreach (var item in ListeLedActivationTable)
                    {
                        // Each activation entry is exactly sixteen bytes, one per LED. Any value
                        // outside 0 to 255 stops the export.
                        writer.Write(Convert.ToByte(item.Led1));
                        writer.Write(Convert.ToByte(item.Led2));
                        writer.Write(Convert.ToByte(item.Led3));
                        writer.Write(Convert.ToByte(item.Led4));
                        writer.Write(Convert.ToByte(item.Led5));
                        writer.Write(Convert.ToByte(item.Led6));
                        writer.Write(Convert.ToByte(item.Led7));
                        writer.Write(Convert.ToByte(item.Led8));
                        writer.Write(Convert.ToByte(item.Led9));
                        writer.Write(Convert.ToByte(item.Led10));
                        writer.Write(Convert.ToByte(item.Led11));
                        writer.Write(Convert.ToByte(item.Led12));
                        writer.Write(Convert.ToByte(item.Led13));
                        writer.Write(Convert.ToByte(item.Led14));
                        writer.Write(Convert.ToByte(item.Led15));
                        writer.Write(Convert.ToByte(item.Led16));
                    }

                    writer.Write(ListeButtonTable.Count);

                    foreach (var item in ListeButtonTable)
                    {
                        //Write each value
                        writer.Write(item.Type);
                        // Button records use the same type as LED records but leave out
                        // BindingMsg, Priority and ActParam, so they are shorter than LED records.
                        writer.Write(Convert.ToInt32(item.BindingData));
                        writer.Write(Convert.ToInt32(item.BindingDiag));
                        writer.Write(item.Trigger1);
                        writer.Write(item.Trigger2);
                        writer.Write(item.ColorT0);
                        writer.Write(item.ColorT1);
                        writer.Write(item.ColorT2);
                        writer.Write(Convert.ToInt32(item.BlinkPeriod));
                        writer.Write(item.BlinkTreshold);
                    }

                    writer.Close();
                }

                return true;
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[XapLedTableViewModel].ExportBinary() : " + e.Message);
                return false;
            }
        }
    }
}
