/*
 * Holds a list of lap-timing circuits and the index of the selected one, saves and reloads the
 * list as XML, and writes two binary export files. The XML methods handle only the circuit
 * collection, so CurrentCircuit is neither written by SerializeCircuitConfiguration nor restored
 * by LoadCircuitConfiguration. ExportBinary first writes every circuit to ListLapConfig.bin, then
 * writes only the circuit at CurrentCircuit to LapConfig.bin, which has no entry count. Every
 * method catches its exceptions, logs them and returns, so callers get no failure signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using DashEditor.Model;
using DashEditor.Utils;

namespace DashEditor.ViewModel
{
    public class GalvozaConfigGPSLapViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Index into CircuitConfig of the circuit exported to LapConfig.bin; a value outside 0 to
        /// Count-1 makes ExportBinary fail after ListLapConfig.bin has already been written.
        /// </summary>
        [XmlAttribute]public int CurrentCircuit { get; set; }
        /// <summary>
        /// LoadCircuitConfiguration assigns a new collection here, so code that kept the old
        /// reference still sees the old list after a load.
        /// </summary>
        public ObservableCollection<GalvozaCircuit> CircuitConfig = new ObservableCollection<GalvozaCircuit>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Serialization of the view model to save current configurations to an XML file
        /// </summary>
        public void SerializeCircuitConfiguration(string filePathParam)
        {
            //Try to write XML file
            try
            {
                if (filePathParam == null)
                    return;

                if (filePathParam.Equals(""))
                    return;

                // The false argument truncates an existing file instead of appending to it.
                StreamWriter w = new StreamWriter(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaCircuit>));

                //Call the Serialize method to save the object's state to the file.
                serializer.Serialize(w, CircuitConfig);

                //Close the file.
                w.Close();
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[GalvozaCanConfigurationViewModel].SerializeCanConfiguration() : " + exc.Message);
                // Errors are only logged, and the XML file may be left partly written.
                return;
            }
        }


        /// <summary>
        /// Loads down to upload the desired configuration
        /// </summary>
        public void LoadCircuitConfiguration(string filePathParam)
        {
            //Try to load XML file            
            try
            {
                // A null or missing path makes File.Exists return false, so the current list stays
                // unchanged.
                if (!File.Exists(filePathParam))
                    return;

                StreamReader r = new StreamReader(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<GalvozaCircuit>));

                // A file whose root element does not match this collection type throws here, and
                // the existing list is kept.
                CircuitConfig = (ObservableCollection<GalvozaCircuit>)serializer.Deserialize(r);

                //Close the file
                r.Close();
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[GalvozaCanConfigurationViewModel].LoadCanConfiguration() : " + exc.Message);
                return;
            }
        }


        /// <summary>
        /// Exports binary version of galvoza data with specified File parameters
        /// </summary>
        /// <param name="filePathParam"></param>
        public void ExportBinary(string filePathParam)
        {
            // Fixed 32-byte name field: the name's UTF-8 bytes go at its start and the rest stays
            // zero, so "Spa" becomes 3 bytes followed by 29 zeros; a name longer than 32 bytes, or
            // a null name, throws and ends the export through the catch.
            byte[] desc = new byte[32];
            try
            {
                if (filePathParam == null)
                    return;

                if (filePathParam.Equals(""))
                    return;

                //Write all info
                using (var fileStream = System.IO.File.Open(filePathParam + "ListLapConfig.bin", System.IO.FileMode.Create))
                {
                    // The UTF-8 encoding matters only for string writes, and none are made: every
                    // field is a byte array or an int, and each int, the magic word included,
                    // takes 4 little-endian bytes.
                    var writer = new System.IO.BinaryWriter(fileStream, Encoding.UTF8);

                    //Write Magic word
                    writer.Write(0x504158);

                    //Write Number of entries
                    writer.Write(CircuitConfig.Count);

                    //Write descriptors of Circuit
                    foreach (GalvozaCircuit circuit in CircuitConfig)
                    {
                        //Write Name
                        Encoding.UTF8.GetBytes(circuit.Name).CopyTo(desc, 0);
                        // Each record starts with its 32-byte name.
                        writer.Write(desc);
                        // Clearing after each write keeps bytes from a longer earlier name out of
                        // the padding of the next one.
                        Array.Clear(desc, 0, desc.Length);

                        //Write Start line
                        writer.Write(Convert.ToInt32(true));
                        // The start line gets a fixed flag of 1 from Convert.ToInt32(true), then
                        // four ints: start point latitude and longitude, then head point latitude
                        // and longitude, each cast to int.
                        writer.Write((int)(circuit.StartLine.startPointLat));
                        writer.Write((int)(circuit.StartLine.startPointLong));
                        writer.Write((int)(circuit.StartLine.headPointLat));
                        writer.Write((int)(circuit.StartLine.headPointLong));

                        //Write intermediate 1
                        writer.Write(Convert.ToInt32(circuit.Inter1.IsValid));
                        writer.Write((int)(circuit.Inter1.startPointLat));
                        writer.Write((int)(circuit.Inter1.startPointLong));
                        writer.Write((int)(circuit.Inter1.headPointLat));
                        writer.Write((int)(circuit.Inter1.headPointLong));

                        //Write intermediate 2
                        writer.Write(Convert.ToInt32(circuit.Inter2.IsValid));
                        writer.Write((int)(circuit.Inter2.startPointLat));
                        writer.Write((int)(circuit.Inter2.startPointLong));
                        writer.Write((int)(circuit.Inter2.headPointLat));
                        writer.Write((int)(circuit.Inter2.headPointLong));

                        //Write intermediate 3
                        writer.Write(Convert.ToInt32(circuit.Inter3.IsValid));
                        writer.Write((int)(circuit.Inter3.startPointLat));
                        writer.Write((int)(circuit.Inter3.startPointLong));
                        writer.Write((int)(circuit.Inter3.headPointLat));
                        writer.Write((int)(circuit.Inter3.headPointLong));

                        //Write intermediate 4
                        writer.Write(Convert.ToInt32(circuit.Inter4.IsValid));
                        // In this file the fourth intermediate writes only its flag and start
                        // point, so a record here is 32 name bytes plus 25 ints, which is 132
                        // bytes. In LapConfig.bin the record has 27 ints, which is 140 bytes.
                        writer.Write((int)(circuit.Inter4.startPointLat));
                        writer.Write((int)(circuit.Inter4.startPointLong));

                        //Write LapTimeMin
                        writer.Write(Convert.ToInt32(circuit.LapTimeMinMn * 60 * 1000 + circuit.LapTimeMinSec * 1000));

                        //Write LapTimeMax
                        writer.Write(Convert.ToInt32(circuit.LapTimeMaxMn * 60 * 1000 + circuit.LapTimeMaxSec * 1000));
                    }
                    // Lap limits are written in milliseconds: 1 mn 30 s gives 1×60×1000 + 30×1000
                    // = 90000. Closing here finishes the list file before the second file is
                    // opened.
                    writer.Close();
                }

                //Write selected circuit
                using (var fileStream2 = System.IO.File.Open(filePathParam + "LapConfig.bin", System.IO.FileMode.Create))
                {
                    // LapConfig.bin holds the magic word and one record for
                    // CircuitConfig[CurrentCircuit]. An empty list or an out-of-range
                    // CurrentCircuit throws when the name is read, after ListLapConfig.bin is
                    // complete.
                    var writer2 = new System.IO.BinaryWriter(fileStream2, Encoding.UTF8);
                    //Write Magic word
                    writer2.Write(0x504158);

                    //Write descriptors of Circuit
                    //Write Name
                    Encoding.UTF8.GetBytes(CircuitConfig[CurrentCircuit].Name).CopyTo(desc, 0);
                    writer2.Write(desc);
                    Array.Clear(desc, 0, desc.Length);

                    //Write Start line
                    writer2.Write(Convert.ToInt32(true));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].StartLine.startPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].StartLine.startPointLong));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].StartLine.headPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].StartLine.headPointLong));

                    //Write intermediate 1
                    writer2.Write(Convert.ToInt32(CircuitConfig[CurrentCircuit].Inter1.IsValid));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter1.startPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter1.startPointLong));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter1.headPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter1.headPointLong));

                    //Write intermediate 2
                    writer2.Write(Convert.ToInt32(CircuitConfig[CurrentCircuit].Inter2.IsValid));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter2.startPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter2.startPointLong));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter2.headPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter2.headPointLong));

                    //Write intermediate 3
                    writer2.Write(Convert.ToInt32(CircuitConfig[CurrentCircuit].Inter3.IsValid));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter3.startPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter3.startPointLong));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter3.headPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter3.headPointLong));

                    //Write intermediate 4
                    writer2.Write(Convert.ToInt32(CircuitConfig[CurrentCircuit].Inter4.IsValid));
                    // Here the fourth intermediate also writes its head point, unlike the list
                    // file.
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter4.startPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter4.startPointLong));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter4.headPointLat));
                    writer2.Write((int)(CircuitConfig[CurrentCircuit].Inter4.headPointLong));

                    //Write LapTimeMin
                    writer2.Write(Convert.ToInt32(CircuitConfig[CurrentCircuit].LapTimeMinMn * 60 * 1000 + CircuitConfig[CurrentCircuit].LapTimeMinSec * 1000));

                    //Write LapTimeMax
                    writer2.Write(Convert.ToInt32(CircuitConfig[CurrentCircuit].LapTimeMaxMn * 60 * 1000 + CircuitConfig[CurrentCircuit].LapTimeMaxSec * 1000));

                    writer2.Close();
                }
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[GalvozaConfigGPSLapViewModel].ExportBinary() : " + exc.Message);
                // Unlike this file's save and load handlers, this one also flushes the logger
                // after logging.
                GalvozaLogger.Flush();
                return;
            }
        }
    }
}
