using System;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using DashEditor.Model;
using System.Windows;
using DashEditor.Utils;

namespace DashEditor.ViewModel
{
    /// <summary>
    /// Holds the CAN configuration and manages its XML file, which can be stored encrypted beside
    /// it with a .galvoza extension.
    /// </summary>
    public class GalvozaCanConfigurationViewModel : INotifyPropertyChanged
    {
        public CanConfiguration CanConfig = new CanConfiguration();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Serialization of the view model to save current configurations to an XML file
        /// </summary>
        public void SerializeCanConfiguration(string filePathParam, bool isEncrypted)
        {
            //Try to write XML file
            try
            {
                if (filePathParam == null)
                    return;

                if (filePathParam.Equals(""))
                    return;

                // The plain XML is written and closed first, because encryption reads it back from
                // disk.
                StreamWriter w = new StreamWriter(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(CanConfiguration));

                //Call the Serialize method to save the object's state to the file.
                serializer.Serialize(w, CanConfig);

                //Close the file.
                w.Close();

                //Encrypt current configuration
                if (isEncrypted)
                {
                    // Only the extension is replaced to form the encrypted file's name.
                    string encryptedPathMsg = Path.ChangeExtension(filePathParam, ".galvoza");

                    GalvozaEncryption.EncryptFile(filePathParam, encryptedPathMsg);// reencrypt

                    File.Delete(filePathParam);
                }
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
        public void LoadCanConfiguration(string filePathParam, bool isEncrypted)
        {
            // A null path throws at Equals and is only logged.
            try
            {
                //paramCheck
                if (filePathParam.Equals(""))
                    return;

                // If encrypted and .galvoza exists, the file is decrypted over the plain path. If
                // not encrypted and only .galvoza exists, the method returns with CanConfig
                // unchanged. Otherwise, if both exist, .galvoza is deleted and the plain file is
                // read.
                string encryptedPathMsg = Path.ChangeExtension(filePathParam, ".galvoza");

                //Decrypt configuration file in order for the serializer to work
                if (isEncrypted && File.Exists(encryptedPathMsg))
                {
                    // Any existing plain file is removed before decryption recreates it.
                    File.Delete(filePathParam);

                    // decrypt back to file
                    GalvozaEncryption.DecryptFile(
                        encryptedPathMsg,
                        filePathParam);
                }
                //No need to decrypt if there is no encrypted file and Normal message selected
                else if (!isEncrypted && File.Exists(encryptedPathMsg) && !File.Exists(filePathParam))
                {
                    return;
                }
                //Both files present: keep the plain xml file
                else if (File.Exists(encryptedPathMsg) && File.Exists(filePathParam))
                {
                    File.Delete(encryptedPathMsg);
                }

                StreamReader r = new StreamReader(filePathParam, false);

                XmlSerializer serializer = new XmlSerializer(typeof(CanConfiguration));

                // CanConfig is replaced here. A later failure in the merge leaves it loaded but
                // unmerged.
                CanConfig = (CanConfiguration)serializer.Deserialize(r);

                //Close the file
                r.Close();

                //Remove decrypted file for privacy reason
                if(isEncrypted && File.Exists(encryptedPathMsg))
                {
                    // A plain file with no .galvoza beside it is the only copy, so it stays.
                    File.Delete(filePathParam);
                }

                //Remove plain text file in order not to load it next time
                if (File.Exists(encryptedPathMsg))
                {
                    File.Delete(filePathParam);
                }

                //Check for new BindIds
                CheckForNewBindIds();
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[GalvozaCanConfigurationViewModel].LoadCanConfiguration() : " + exc.Message);
                return;
            }
        }


        /// <summary>
        /// Merges the built-in default configuration by position. Entries at the same index take
        /// the default BindId or action name, and defaults past the end are appended. With 5 loaded
        /// binds and 8 defaults, indexes 0–4 take the default BindIds and 3 binds are appended with
        /// value 0.
        /// </summary>
        private void CheckForNewBindIds()
        {
            StreamReader r;
            CanConfiguration defaultConfig;

            //Save the binary NEWCAN.xml file into the configs folder in order to serialize it
            //using the same process as anothe configuration file
            using (var fileStream = new FileStream(GalvozaPath.PATH_CONFIGS + "\\TempCanConfig.xml", FileMode.Create))
            {
                // The default is an embedded WPF resource. It is copied to a temporary file so it
                // is read like a saved configuration.
                var resourcePath = "pack://application:,,,/Configs/NEW/NEWCAN.xml";
                var resourceInfo = Application.GetResourceStream(new Uri(resourcePath));
                resourceInfo.Stream.CopyTo(fileStream);
            }

            //Open the file
            r = new StreamReader(GalvozaPath.PATH_CONFIGS + "\\TempCanConfig.xml", false);

            //Create the serializer
            XmlSerializer serializer = new XmlSerializer(typeof(CanConfiguration));

            //Convert the xml file into a c# structure
            defaultConfig = (CanConfiguration)serializer.Deserialize(r);

            //Close the file
            r.Close();

            //Remove the temporary file once converted
            File.Delete(GalvozaPath.PATH_CONFIGS + "\\TempCanConfig.xml");


            //Check if the configurations contains the new bind IDs
            int i = 0;
            // An exception from indexing past the loaded list stops the loop, leaving i at the
            // first missing index.
            for (; i < defaultConfig.ListeBindValues.Count; i++)
            {
                try
                {
                    CanConfig.ListeBindValues[i].BindId = defaultConfig.ListeBindValues[i].BindId;
                }
                catch (Exception)
                {
                    //New Bind ID has been added to the default configuration
                    //Gently add this new one to openned configuration
                    break;
                }
            }
            //Add all the new backages that are not present in the default
            for (int j = i; j < defaultConfig.ListeBindValues.Count; j++)
            {
                CanConfig.ListeBindValues.Add(new GalvozaBindValue(defaultConfig.ListeBindValues[j].BindId, 0));
            }


            //Check if the configurations contains the new actions
            i = 0;
            for (; i < defaultConfig.ListeActions.Count; i++)
            {
                try
                {
                    CanConfig.ListeActions[i].Name = defaultConfig.ListeActions[i].Name;
                }
                catch (Exception)
                {
                    //New action has been added to the default configuration
                    //Gently add this new one to openned configuration
                    break;
                }
            }
            //Add all the new backages that are not present in the default
            for (int j = i; j < defaultConfig.ListeActions.Count; j++)
            {
                // Appended actions keep the default channel.
                CanConfig.ListeActions.Add(new GalvozaAction(defaultConfig.ListeActions[j].Name, defaultConfig.ListeActions[j].Channel));
            }
        }

        /// <summary>
        /// Creates binary file matching eclipse structure
        /// </summary>
        /// <param name="filePathParam"></param>
        public bool ExportBinary(string filePathParam)
        {
            return CanConfig.ExportBinary(filePathParam);
        }
    }
}
