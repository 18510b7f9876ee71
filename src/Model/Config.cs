using DashEditor.Utils;
using DashEditor.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace DashEditor.Model
{
    /// <summary>
    /// The tables of the open configuration. A configuration is the folder PATH_CONFIGS\name\
    /// holding name.xml (CAN), Data\name.xml, Leds\name.xml (with name_b.xml and
    /// name_Led_Act.xml), Diags\name.xml, Diags\AlertMsg\name.xml, Diags\Enumerations\name.xml,
    /// Configs\HardwareConfig.xml and name_Situation.xml, which Situation writes. The GPS lap
    /// circuits are shared by every configuration in PATH_CONFIGS\LapConfig.xml.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Name (and folder) of the configuration last created, loaded or saved.
        /// </summary>
        public string _configName = "";

        public event DocumentUpdated OnDocumentUpdated;

        public XapDataTableViewModel ListeDataTable = new XapDataTableViewModel();
        public XapRTCMDataTableViewModel ListeRTCMDataTable = new XapRTCMDataTableViewModel();
        public XapLedTableViewModel ListeLedTable = new XapLedTableViewModel();
        public XapDiagTableViewModel ListeDiagTable = new XapDiagTableViewModel();
        public GalvozaAlertMsgTableViewModel ListeAlertMsgTable = new GalvozaAlertMsgTableViewModel();
        public GalvozaEnumerationTableViewModel ListeEnumerationTable = new GalvozaEnumerationTableViewModel();
        public GalvozaCanConfigurationViewModel CanConfiguration = new GalvozaCanConfigurationViewModel();
        public GalvozaHardwareConfigurationViewModel HardwareConfiguration = new GalvozaHardwareConfigurationViewModel();
        public GalvozaConfigGPSLapViewModel ListeCircuits = new GalvozaConfigGPSLapViewModel();

        private static readonly string[] folders = { "Backgrounds", "Canvas", "Configs", "Data", "Diags", "Diags\\AlertMsg", "Diags\\Enumerations", "Fonts", "Graphics", "Leds", "Logos", "Masks" };

        /// <summary>
        /// Creates the folder of a new configuration with empty tables, the 16 LEDs and 8 pull-ups
        /// of the dashboard and the default CAN configuration shipped with the editor, and writes them.
        /// The ECU chosen is kept by the situation (ecuType).
        /// </summary>
        public void createNewConfiguration(string nameParam, string ecuNameParam, string ecuDirectoryParam, Document docParam)
        {
            try
            {
                createFolders(nameParam);
                setPaths(nameParam);
                newTables();
                for (int i = 0; i < 16; i++)
                    ListeLedTable.ListeLedTable.Add(new GalvozaLedVals { ID = i });
                for (int i = 0; i < 8; i++)
                    HardwareConfiguration.HardConfig.ListePullUp.Add(new GalvozaPullUp { ID = (ushort)i });
                using (FileStream file = new FileStream(GalvozaPath.PATH_CONFIGS + nameParam + "\\" + nameParam + ".xml", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWCAN.xml")).Stream.CopyTo(file);
                }
                CanConfiguration.LoadCanConfiguration(GalvozaPath.PATH_CONFIGS + nameParam + "\\" + nameParam + ".xml", false);
                ListeCircuits.LoadCircuitConfiguration(GalvozaPath.PATH_CONFIGS + "LapConfig.xml");
                // A new configuration is never encrypted (createNewSituation sets iscrypted false).
                serializeTables(nameParam, ecuNameParam, false);
                publish(ecuNameParam, docParam);
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[Config].createNewConfiguration() : " + e.Message);
            }
        }

        /// <summary>
        /// Reads every table of the configuration. ecuType "RTCM" reads the data file as RTCM
        /// tables. The situation's iscrypted tells whether the data and CAN files are encrypted.
        /// </summary>
        public void loadConfiguration(string nameParam, string ecuTypeParam, Document docParam, bool flagParam)
        {
            try
            {
                createFolders(nameParam);
                setPaths(nameParam);
                newTables();
                if (ecuTypeParam == "RTCM")
                    ListeRTCMDataTable.LoadDataTable(GalvozaPath.PATH_CONFIGS_DATA);
                else
                    ListeDataTable.LoadDataTable(GalvozaPath.PATH_CONFIGS_DATA, docParam.Situation.iscrypted);
                ListeLedTable.LoadLedTable(GalvozaPath.PATH_CONFIGS_LEDS);
                ListeDiagTable.LoadDiagTable(GalvozaPath.PATH_CONFIGS_DIAGS);
                ListeAlertMsgTable.LoadAlertMsgTable(GalvozaPath.PATH_CONFIGS_ALERTMSG);
                ListeEnumerationTable.LoadEnumerationTable(GalvozaPath.PATH_CONFIGS_ENUMERATIONS);
                CanConfiguration.LoadCanConfiguration(GalvozaPath.PATH_CONFIGS + nameParam + "\\" + nameParam + ".xml", docParam.Situation.iscrypted);
                HardwareConfiguration.LoadHardwareConfiguration(GalvozaPath.PATH_CONFIGS_HARDWARECONFIG);
                ListeCircuits.LoadCircuitConfiguration(GalvozaPath.PATH_CONFIGS + "LapConfig.xml");
                publish(ecuTypeParam, docParam);
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[Config].loadConfiguration() : " + e.Message);
            }
        }

        /// <summary>
        /// Writes every table into the folder of nameParam, which becomes the current
        /// configuration; the situation is then saved there by Situation.saveConfiguration.
        /// </summary>
        public void saveConfiguration(string nameParam, string ecuTypeParam, Document docParam)
        {
            try
            {
                setPaths(nameParam);
                serializeTables(nameParam, ecuTypeParam, docParam.Situation.iscrypted);
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[Config].saveConfiguration() : " + e.Message);
            }
        }

        /// <summary>
        /// Creates the folders of the configuration that are missing (a V1 import makes no
        /// Diags\AlertMsg nor Diags\Enumerations). Saving creates none, so that saving with no
        /// configuration open (Exit before any New or Load) adds no folder to PATH_CONFIGS.
        /// </summary>
        private void createFolders(string nameParam)
        {
            foreach (string folder in folders)
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS + nameParam + "\\" + folder);
        }

        /// <summary>
        /// Makes nameParam the current configuration: points the GalvozaPath file paths, which
        /// the editors save to, at its files.
        /// </summary>
        private void setPaths(string nameParam)
        {
            _configName = nameParam;
            string configPath = GalvozaPath.PATH_CONFIGS + nameParam + "\\";
            GalvozaPath.PATH_CONFIGS_DATA = configPath + "Data\\" + nameParam + ".xml";
            GalvozaPath.PATH_CONFIGS_LEDS = configPath + "Leds\\" + nameParam + ".xml";
            GalvozaPath.PATH_CONFIGS_DIAGS = configPath + "Diags\\" + nameParam + ".xml";
            GalvozaPath.PATH_CONFIGS_ALERTMSG = configPath + "Diags\\AlertMsg\\" + nameParam + ".xml";
            GalvozaPath.PATH_CONFIGS_ENUMERATIONS = configPath + "Diags\\Enumerations\\" + nameParam + ".xml";
            GalvozaPath.PATH_CONFIGS_HARDWARECONFIG = configPath + "Configs\\HardwareConfig.xml";
            GalvozaPath.PATH_SITUATION = configPath + nameParam + "_Situation.xml";
        }

        /// <summary>
        /// Empty tables, so that a file missing from the configuration leaves nothing of the
        /// previous one.
        /// </summary>
        private void newTables()
        {
            ListeDataTable = new XapDataTableViewModel();
            ListeRTCMDataTable = new XapRTCMDataTableViewModel();
            ListeLedTable = new XapLedTableViewModel();
            ListeDiagTable = new XapDiagTableViewModel();
            ListeAlertMsgTable = new GalvozaAlertMsgTableViewModel();
            ListeEnumerationTable = new GalvozaEnumerationTableViewModel();
            CanConfiguration = new GalvozaCanConfigurationViewModel();
            HardwareConfiguration = new GalvozaHardwareConfigurationViewModel();
            ListeCircuits = new GalvozaConfigGPSLapViewModel();
        }

        private void serializeTables(string nameParam, string ecuTypeParam, bool isCryptedParam)
        {
            if (ecuTypeParam == "RTCM")
                ListeRTCMDataTable.SerializeDataTable(GalvozaPath.PATH_CONFIGS_DATA);
            else
                ListeDataTable.SerializeDataTable(GalvozaPath.PATH_CONFIGS_DATA, isCryptedParam);
            ListeLedTable.SerializeLedTable(GalvozaPath.PATH_CONFIGS_LEDS);
            ListeDiagTable.SerializeDiagTable(GalvozaPath.PATH_CONFIGS_DIAGS);
            ListeAlertMsgTable.SerializeAlertMsgTable(GalvozaPath.PATH_CONFIGS_ALERTMSG);
            ListeEnumerationTable.SerializeEnumerationTable(GalvozaPath.PATH_CONFIGS_ENUMERATIONS);
            CanConfiguration.SerializeCanConfiguration(GalvozaPath.PATH_CONFIGS + nameParam + "\\" + nameParam + ".xml", isCryptedParam);
            HardwareConfiguration.SerializeHardwareConfiguration(GalvozaPath.PATH_CONFIGS_HARDWARECONFIG);
            ListeCircuits.SerializeCircuitConfiguration(GalvozaPath.PATH_CONFIGS + "LapConfig.xml");
        }

        /// <summary>
        /// Hands the tables just read to the rest of the editor: the data sources to the data
        /// table, the data names to the Data lists of the widgets (those of every RTCM table for RTCM,
        /// as the data table editor gives them), the priority slots "n" or "n A: name" to the data table's PriorA lists, then the
        /// refresh.
        /// </summary>
        private void publish(string ecuTypeParam, Document docParam)
        {
            ListeDataTable.DataSourceItems = docParam.DataSourceItems;
            List<GalvozaDataVals> datas = ecuTypeParam == "RTCM"
                ? ListeRTCMDataTable.ListeRTCMDataTable.SelectMany(x => x.Value).ToList()
                : ListeDataTable.ListeDataTable.ToList();
            canDataInfos.setListeData(datas.Select(x => x.Name).ToList());
            GalvozaAppServices.priorityLabels.Clear();
            for (int i = 0; i <= GalvozaAppServices.maxPriority; i++)
                GalvozaAppServices.priorityLabels.Add(i, i.ToString());
            foreach (GalvozaDataVals item in ListeDataTable.ListeDataTable.Where(x => x.PriorA != 0))
                GalvozaAppServices.priorityLabels[item.PriorA] = item.PriorA.ToString() + " A: " + item.Name;
            OnDocumentUpdated?.Invoke();
        }
    }
}
