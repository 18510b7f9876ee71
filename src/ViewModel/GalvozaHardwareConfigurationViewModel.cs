using System;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using DashEditor.Model;
using DashEditor.Utils;

namespace DashEditor.ViewModel
{
    /// <summary>
    /// Wraps one HardwareConfiguration for XML save and load. The binary layout is produced by
    /// HardwareConfiguration.ExportBinary.
    /// </summary>
    public class GalvozaHardwareConfigurationViewModel : INotifyPropertyChanged
    {
        public HardwareConfiguration HardConfig = new HardwareConfiguration();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Serialization of the view model to save current configurations to an XML file
        /// </summary>
        public void SerializeHardwareConfiguration(string filePathParam)
        {
            try
            {
                // Null or empty paths write nothing. Failures are only logged.
                if (filePathParam == null)
                    return;

                if (filePathParam.Equals(""))
                    return;

                StreamWriter w = new StreamWriter(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(HardwareConfiguration));

                //Call the Serialize method to save the object's state to the file.
                serializer.Serialize(w, HardConfig);

                //Close the file.
                w.Close();
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[GalvozaCanConfigurationViewModel].SerializeCanConfiguration() : " + exc.Message);
                return;
            }
        }


        /// <summary>
        /// Loads down to upload the desired configuration
        /// </summary>
        public void LoadHardwareConfiguration(string filePathParam)
        {
            try
            {
                // A missing file or a null path leaves HardConfig unchanged.
                if (!File.Exists(filePathParam))
                    return;

                StreamReader r = new StreamReader(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(HardwareConfiguration));

                // Replaces the instance, so references taken to the old HardConfig do not see the
                // loaded values.
                HardConfig = (HardwareConfiguration)serializer.Deserialize(r);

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
        /// Creates binary file matching eclipse structure
        /// </summary>
        /// <param name="filePathParam"></param>
        public void ExportBinary(string filePathParam)
        {
            HardConfig.ExportBinary(filePathParam);
        }
    }
}
