/*
 * Converts an older XML configuration set into the newer layout. The constructor points the shared
 * GalvozaPath folders at the new configuration name, creates its folder tree and empties its five
 * XML files. Each Load method then reads one old XML file and serializes a new model to disk.
 * LoadDataTableDE1 has to run before the screen import, because graphic elements look up their
 * data by position in ListDataDE1Name and copy colours and sizes from ImportedDatas. A failed
 * entry, element or screen is logged and recorded in ListErrorImport while the rest still imports,
 * and ErrorDisplay shows the collected messages in one dialog.
 */
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.IO;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using DashEditor.Utils;
using DashEditor.Model.Graphics;

namespace DashEditor.Model.Import
{
	/// <summary>
	/// Holds the state shared by one import run. ListDataDE1Name, declared just below, and
	/// ImportedDatas are filled during the data table import and read during the screen import.
	/// ListErrorImport collects messages from all four Load methods. ScreenWidth and ScreenHeight
	/// come from the screen file's Model attribute. Nothing here clears these lists, so calling a
	/// loader twice on the same instance appends to whatever the first call left behind.
	/// </summary>
	public class ImportV1
	{
        // FOR SAVING
        public List<string> ListDataDE1Name = new List<string>();
        /// <summary>
        /// Messages added by the catch blocks of the Load methods, in the order the failures
        /// happened. Each is plain text carrying the failing entry's name or the exception message.
        /// ErrorDisplay joins them into one dialog.
        /// </summary>
        public List<string> ListErrorImport = new List<string>();
        private string nameConfV2;
        /// <summary>
        /// Every data entry built from the old data table, whether it parsed or not, in the same
        /// order as ListDataDE1Name. The screen import searches it by name to borrow a background
        /// colour and, for digits, the IntPart, FloatPart and Sign that size the box. Only
        /// LoadDataTableDE1 fills it.
        /// </summary>
        private ObservableCollection<GalvozaDataVals> ImportedDatas = new ObservableCollection<GalvozaDataVals>();
        /// <summary>
        /// The document passed to the constructor. Its font table sizes labels and digits, and the
        /// screen import writes the matched font family index into its CurrentConfigFontFamily.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Screen size in pixels, taken from the Model attribute of the old screen file. Both stay
        /// 0 until a known model (0 to 3) is read. Labels, digits, gauges and needles clamp their
        /// position and size against these two values.
        /// </summary>
        private int ScreenWidth = 0;
        private int ScreenHeight = 0;

        /// <summary>
        /// Has effects beyond this instance: the three GalvozaPath fields it sets are static, so
        /// they stay pointed at this configuration for any later code that reads them. The folder
        /// tree is created only when the configuration root is missing. An existing root is reused
        /// as it is, so subfolders missing from it are not added here.
        /// </summary>
        public ImportV1(string nameConfV2param, Document docParam)
        {
            _doc = docParam;
            this.nameConfV2 = nameConfV2param;
            // PATH_CONFIGS is concatenated straight onto the name here, so it has to end with a
            // separator for these paths to land inside it. For example, a PATH_CONFIGS of C:\Cfgs\
            // and the name Car give C:\Cfgs\Car\Data.
            GalvozaPath.PATH_CONFIGS_DATA = GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Data";
            GalvozaPath.PATH_CONFIGS_DIAGS = GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Diags";
            GalvozaPath.PATH_CONFIGS_LEDS = GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Leds";
            if (!Directory.Exists(GalvozaPath.PATH_CONFIGS + nameConfV2param))
            {
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS + nameConfV2param);
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Backgrounds");
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Canvas");
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Configs");
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS_DATA);
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS_DIAGS);
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Fonts");
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Logos");
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS_LEDS);
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Masks");
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS + nameConfV2param + "\\Graphics");
            }

            // File.Create makes a new file or truncates an existing one to zero length, and Close
            // releases the handle at once so that later writers to these paths are not blocked.
            // Running the constructor with an existing configuration name therefore empties these
            // five files before anything is imported.
            File.Create(GalvozaPath.PATH_CONFIGS_DATA + "\\" + nameConfV2param + ".xml").Close();
            File.Create(GalvozaPath.PATH_CONFIGS + "\\" + nameConfV2param + "\\" + nameConfV2param + ".xml").Close();
            File.Create(GalvozaPath.PATH_CONFIGS + "\\" + nameConfV2param + "\\" + nameConfV2param + "_Situation.xml").Close();
            File.Create(GalvozaPath.PATH_CONFIGS_LEDS + "\\" + nameConfV2param + ".xml").Close();
            File.Create(GalvozaPath.PATH_CONFIGS_DIAGS + "\\" + nameConfV2param + ".xml").Close();
            // Marks the target document's situation as not encrypted. This is the only change the
            // constructor makes to the document itself.
            docParam.Situation.iscrypted = false;
        }

		/// <summary>
		/// Reads the old data table and writes it as a serialized ObservableCollection of
		/// GalvozaDataVals to filePathV2. It must run before LoadScreenAndCanConfigurationDE1,
		/// because the graphic elements resolve their "Source" index through ListDataDE1Name and
		/// ImportedDatas, which only this method fills.
		/// </summary>
		public void LoadDataTableDE1(string filePathV1, string filePathV2)
		{
			// Error handling works at two levels. This outer try covers loading the file and
			// writing the result, so a missing or malformed input file records one DataTable
			// message and skips the writing. The inner try, one per node, lets a single bad entry
			// fail without stopping the rest.
			try
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, XmlDocument does not fetch external resources such as DTDs or
				// external entities named in the input. Every loader in this class uses the same
				// setting.
				doc.XmlResolver = null;
                doc.Load(filePathV1);

				StreamWriter writer;

				// Every child node becomes one entry in ImportedDatas and one name in
				// ListDataDE1Name, whether it parses or not, so position n here matches Source
				// index n in the screen file. A non-element child, such as an XML comment, has no
				// attribute collection. It throws on the first lookup and still takes a position,
				// with a null name.
				foreach (XmlNode node in doc.DocumentElement.ChildNodes)
				{
					GalvozaDataVals data = new GalvozaDataVals();
					try
					{
						// Name is stored before any other attribute is read, so the catch block
						// can still report and list it if a later attribute fails. The duplicate
						// check further down may replace it with a suffixed name.
						string Name = node.Attributes["Name"]?.InnerText;
						data.Name = Name;
						float conversion;
						// Every float.Parse in this block uses InvariantCulture, so decimals must
						// use a dot whatever the machine's locale is. A missing attribute passes
						// null, throws ArgumentNullException and sends the whole entry to the
						// catch with only its Name set, because every other field is assigned
						// after all parsing is done.
						conversion = float.Parse(node.Attributes["Value"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						string string_sign = node.Attributes["Signed"]?.InnerText;
						bool sign = false;
						// Unlike the float fields, the bool and int fields use TryParse and fall
						// back to false or 0 when the attribute is missing or unreadable.
						// bool.TryParse accepts true or false in any letter case.
						bool.TryParse(string_sign, out sign);
						string string_entier = node.Attributes["IntPart"]?.InnerText;
						int entier = 0;
						int.TryParse(string_entier, out entier);
						string string_float = node.Attributes["FloatPart"]?.InnerText;
						int floatPart = 0;
						int.TryParse(string_float, out floatPart);
						// Min and Max also decide the initial Value, which is set to their
						// midpoint further down. For example, Min 0 and Max 100 give 50, and Min
						// -20 and Max 120 also give 50.
						float vmin = float.Parse(node.Attributes["Min"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float vmax = float.Parse(node.Attributes["Max"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						// The four trigger attributes become the threshold fields in order:
						// triggerS1 goes to ALVal, triggerS2 to WLVal, triggerS3 to WHVal and
						// triggerS4 to ALHVal. Each one is required, like every float here.
						float triggerAL = float.Parse(node.Attributes["triggerS1"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float triggerWL = float.Parse(node.Attributes["triggerS2"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float triggerWH = float.Parse(node.Attributes["triggerS3"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float triggerAH = float.Parse(node.Attributes["triggerS4"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						string string_color = node.Attributes["colorBackground"]?.InnerText;
						Int64 argb = 0;
						Int64.TryParse(string_color, out argb);
						// Colours are stored as decimal integers. On a little-endian machine
						// BitConverter returns the least significant byte first, so bytes[3]
						// becomes alpha, followed by red, green and blue. For example, 4294901760
						// (0xFFFF0000) gives opaque red. The negative value -65536 has the same
						// low four bytes and gives the same colour. A missing or unreadable value
						// gives 0, which is fully transparent black.
						byte[] bytes = BitConverter.GetBytes(argb);
						Color bG = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
						// The five state colours map in order: colorS0 goes to AL, colorS1 to WL,
						// colorS2 to N, colorS3 to WH and colorS4 to AH. Each is decoded the same
						// way as colorBackground.
						string_color = node.Attributes["colorS0"]?.InnerText;
						argb = 0;
						Int64.TryParse(string_color, out argb);
						bytes = BitConverter.GetBytes(argb);
						Color aL = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
						string_color = node.Attributes["colorS1"]?.InnerText;
						argb = 0;
						Int64.TryParse(string_color, out argb);
						bytes = BitConverter.GetBytes(argb);
						Color wL = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
						string_color = node.Attributes["colorS2"]?.InnerText;
						argb = 0;
						Int64.TryParse(string_color, out argb);
						bytes = BitConverter.GetBytes(argb);
						Color n = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
						string_color = node.Attributes["colorS3"]?.InnerText;
						argb = 0;
						Int64.TryParse(string_color, out argb);
						bytes = BitConverter.GetBytes(argb);
						Color wH = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
						string_color = node.Attributes["colorS4"]?.InnerText;
						argb = 0;
						Int64.TryParse(string_color, out argb);
						bytes = BitConverter.GetBytes(argb);
						Color aH = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
						string string_AlertData = node.Attributes["srcAlert"]?.InnerText;
						int AlertData = 0;
						int.TryParse(string_AlertData, out AlertData);
						// Index-like values are shifted up by one on import, so srcAlert 0 becomes
						// 1, and a missing attribute also becomes 1. Convert.ToUInt16 throws
						// OverflowException outside 0 to 65535, so a srcAlert below -1 fails the
						// whole entry.
						AlertData = AlertData + 1;
						ushort converted = Convert.ToUInt16(AlertData);
						float triggerS0 = float.Parse(node.Attributes["trigAlert"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						string string_tempo = node.Attributes["tempo"]?.InnerText;
						int tempo = 0;
						int.TryParse(string_tempo, out tempo);
						string string_delay = node.Attributes["delay"]?.InnerText;
						int delay = 0;
						int.TryParse(string_delay, out delay);
						string string_priority = node.Attributes["priority"]?.InnerText;
						int priority = 0;
						int.TryParse(string_priority, out priority);
						string string_conversiontype = node.Attributes["conversionType"]?.InnerText;
						ushort conversiontype = 0;
						ushort.TryParse(string_conversiontype, out conversiontype);
						float conversionGain = float.Parse(node.Attributes["conversionLinFactorA"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float conversionOffset = float.Parse(node.Attributes["conversionLinFactorB"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig1x = float.Parse(node.Attributes["conversionPartTrig01X"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig1y = float.Parse(node.Attributes["conversionPartTrig01Y"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig2x = float.Parse(node.Attributes["conversionPartTrig02X"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig2y = float.Parse(node.Attributes["conversionPartTrig02Y"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig3x = float.Parse(node.Attributes["conversionPartTrig03X"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig3y = float.Parse(node.Attributes["conversionPartTrig03Y"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig4x = float.Parse(node.Attributes["conversionPartTrig04X"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig4y = float.Parse(node.Attributes["conversionPartTrig04Y"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig5x = float.Parse(node.Attributes["conversionPartTrig05X"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						float trig5y = float.Parse(node.Attributes["conversionPartTrig05Y"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						string string_openCanTrame = node.Attributes["openCanTrame"]?.InnerText;
						int openCan = 0;
						int.TryParse(string_openCanTrame, out openCan);
						// openCanTrame gets the same shift up by one: 0 becomes 1 and a missing
						// value also becomes 1. A value below -1 overflows the ushort conversion
						// and fails the entry.
						openCan = openCan + 1;
						ushort openCanTrame = Convert.ToUInt16(openCan);
						string string_openCanSize = node.Attributes["openCanSize"]?.InnerText;
						int opencanS = 0;
						int.TryParse(string_openCanSize, out opencanS);
						// openCanSize is shifted down by one instead, so 8 becomes 7. A missing,
						// unreadable or zero size yields -1, which Convert.ToUInt16 rejects, so
						// such an entry lands in the catch with only its name set.
						opencanS = opencanS - 1;
						ushort openCanSize = Convert.ToUInt16(opencanS);
						ushort openCanSigned;
						string string_openCanSigned = node.Attributes["openCanSigned"]?.InnerText;
						// Only the exact lowercase text true counts as signed here. True, 1 or a
						// missing attribute all give 0, unlike the case-insensitive bool.TryParse
						// used for Signed above.
						if (string_openCanSigned == "true")
						{
							openCanSigned = 1;
						}
						else
						{
							openCanSigned = 0;
						}
						ushort openCanPosi = 0;
						ushort.TryParse(node.Attributes["openCanPos"]?.InnerText, out openCanPosi);
						string string_openCanOrder = node.Attributes["openCanOrder"]?.InnerText;
						ushort openCanOrder = 1;
						// openCanOrder is inverted: 0 maps to 1 and 1 maps to 0. Any other text,
						// or a missing attribute, keeps the starting value 1, the same result as
						// 0.
						if (string_openCanOrder == "0")
						{
							openCanOrder = 1;
						}
						if (string_openCanOrder == "1")
						{
							openCanOrder = 0;
						}
						ushort openCanMask = 0;
						ushort.TryParse(node.Attributes["openCanMask"]?.InnerText, out openCanMask);
						ushort openCanOffset = 0;
						ushort.TryParse(node.Attributes["openCanOffset"]?.InnerText, out openCanOffset);
						string string_diaga = node.Attributes["diagA"]?.InnerText;
						int diaga = 0;
						int.TryParse(string_diaga, out diaga);
						// The three diag attributes are shifted up by two, so a missing value or 0
						// becomes 2 and -1 becomes 1. Values below -2 overflow the ushort
						// conversion and fail the entry.
						diaga = diaga + 2;
						ushort diagA = Convert.ToUInt16(diaga);
						string string_diagd = node.Attributes["diagD"]?.InnerText;
						int diagd = 0;
						int.TryParse(string_diagd, out diagd);
						diagd = diagd + 2;
						ushort diagD = Convert.ToUInt16(diagd);
						string string_diagw = node.Attributes["diagW"]?.InnerText;
						int diagw = 0;
						int.TryParse(string_diagw, out diagw);
						diagw = diagw + 2;
						ushort diagW = Convert.ToUInt16(diagw);
						//SATURATE = ZERO
						string string_freqAcq = node.Attributes["freqAcq"]?.InnerText;
						int freqA = 0;
						int.TryParse(string_freqAcq, out freqA);
						ushort freqAcq;
						// freqAcq 8 maps to 0, and every other value n maps to n + 1. So 0 becomes
						// 1, and a missing attribute also becomes 1. Values below -1 overflow the
						// ushort conversion and fail the entry.
						if (freqA == 8) { freqAcq = 0; }
						else { freqAcq = Convert.ToUInt16(freqA + 1); }
						//SAVING DATA
						data.Value = vmin + ((vmax - vmin) / 2);
						data.Sign = sign;
						data.IntPart = entier;
						data.FloatPart = floatPart;
						data.Min = vmin;
						data.Max = vmax;
						data.ALVal = triggerAL;
						data.WLVal = triggerWL;
						data.WHVal = triggerWH;
						data.ALHVal = triggerAH;
						data.BG = bG.ToArgb();
						data.AL = aL.ToArgb();
						data.WL = wL.ToArgb();
						data.N = n.ToArgb();
						data.WH = wH.ToArgb();
						data.AH = aH.ToArgb();
						data.SrcAlert = converted;
						data.TrigAlert = triggerS0;
						data.TempoA = tempo;
						data.DelayA = delay;
						data.PriorA = priority;
						data.ConvType = conversiontype;
						data.Gain = conversionGain;
						data.Offset = conversionOffset;
						data.TrsholdX1 = trig1x;
						data.TrsholdY1 = trig1y;
						data.TrsholdX2 = trig2x;
						data.TrsholdY2 = trig2y;
						data.TrsholdX3 = trig3x;
						data.TrsholdY3 = trig3y;
						data.TrsholdX4 = trig4x;
						data.TrsholdY4 = trig4y;
						data.TrsholdX5 = trig5x;
						data.TrsholdY5 = trig5y;
						data.OpenCanTrame = openCanTrame;
						data.OpenCanSize = openCanSize;
						data.OpenCanSigned = openCanSigned;
						data.OpenCanPos = openCanPosi;
						data.OpenCanOrder = openCanOrder;
						data.OpenCanMask = openCanMask;
						data.OpenCanOffset = openCanOffset;
						data.DiagAL = diagA;
						// One old attribute feeds two new fields here: diagA fills both DiagAL and
						// DiagAH, and diagW fills both DiagWL and DiagWH.
						data.DiagAH = diagA;
						data.DiagD = diagD;
						data.DiagWL = diagW;
						data.DiagWH = diagW;
						data.FreqAcq = freqAcq;
						data.DataSource = 0;
						// Keeps names unique among the imported entries. The suffix starts at the
						// number of exact repeats seen so far and moves up while that name is
						// taken. With RPM already listed once, a second RPM becomes RPM_1. A third
						// RPM still counts one exact repeat, finds RPM_1 taken and becomes RPM_2.
						if (ListDataDE1Name.Any(x => x == Name))
						{
							int nb = ListDataDE1Name.Count(x => x == Name);
							while (ListDataDE1Name.Contains(Name + "_" + nb)) nb++;
							Name = Name + "_" + nb;
							data.Name = Name;
							ListDataDE1Name.Add(Name);
						}
						else
						{
							data.Name = Name;
							ListDataDE1Name.Add(Name);
						}
					}
					catch (Exception e)
					{
						GalvozaLogger.Log("[GalvozaImportV1].loadDataTableDE1() : " + e.Message);
						ListErrorImport.Add("Importation problem on Data :" + data.Name);
						// Adding the name even on failure keeps ListDataDE1Name in step with
						// ImportedDatas and with the Source indices in the screen file. Without
						// it, every later data reference would resolve to the entry after the
						// intended one. The name added is the raw one read at the top, or null if
						// Name itself could not be read.
						ListDataDE1Name.Add(data.Name);
					}
					// Failed entries are still serialized, holding whatever fields were set before
					// the failure, so the written table has one element per old child node.
					ImportedDatas.Add(data);
				}
				// With append set to false, the StreamWriter replaces whatever filePathV2 already
				// holds.
				writer = new StreamWriter(filePathV2, false);

				XmlSerializer ser = new XmlSerializer(typeof(ObservableCollection<GalvozaDataVals>));
				ser.Serialize(writer, ImportedDatas);
				writer.Close();

			}
			catch (Exception e)
			{
				GalvozaLogger.Log("[GalvozaImportV1].loadDataTableDE1() : " + e.Message);
				ListErrorImport.Add("Importation problem on DataTable :" + e.Message);
			}



		}

		/// <summary>
		/// Reads one old screen file holding the font choice, the CAN setup and the screens with
		/// their graphic elements. It writes two files into the new configuration folder: the
		/// Situation with all screens and element layers, and the CanConfiguration. Each imported
		/// element is placed in the Situation layer for its type, and its id is added to its
		/// screen's GraphicObjectList. Failures are caught per element, per screen and per font or
		/// CAN node, so whatever succeeded is still written unless the outer try fails.
		/// </summary>
		public void LoadScreenAndCanConfigurationDE1(string filePathParam, string nameConfV1param, string nameConfV2param)
		{
			try
			{
                // Strips the file's own name plus a separator and .xml (name length + 5
                // characters) to get the old configuration folder. For example, D:\Old\Cfg.xml
                // with the name Cfg loses \Cfg.xml and leaves D:\Old. Backgrounds, Imgs and Masks
                // are read relative to this folder, so the file must be named nameConfV1param.xml
                // for the cut to land on the separator.
                string oldPath = filePathParam.Substring(0, filePathParam.Length - (nameConfV1param.Length + 5));
                // This is built from the Personal folder, independently of GalvozaPath, so it
                // points at the same folder as the constructor only when PATH_CONFIGS resolves
                // there too.
                string newPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\XAP DATA\DashEditor2\Configs\" + nameConfV2param;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePathParam);
                // Both models are filled during the loop below and serialized only at the end of
                // this try.
                CanConfiguration canConfig = new CanConfiguration();
                Situation situation = new Situation();
                // One counter, starting at 1, numbers the imported elements of all screens in this
                // file, so element ids are unique across the whole Situation rather than per
                // screen.
                int uniqueID = 1;
                // Only a root element named Config is accepted. Anything else throws to the outer
                // catch, so neither output file is written. Models 2 and 3 get the same type and
                // size. Any other Model value leaves situation.Type as the new Situation had it
                // and the screen size at its current value, which is 0 on a fresh instance.
                if (doc.DocumentElement.Name.Equals("Config"))
                {
                    string string_configType = doc.DocumentElement.Attributes["Model"]?.InnerText;
                    if (string_configType == "0")
                    {
                        situation.Type = "M-Dash - 640x480";
                        this.ScreenWidth = 640;
                        this.ScreenHeight= 480;
                    }
                    else if (string_configType == "1")
                    {
                        situation.Type = "Dash NT - 800x480";
                        this.ScreenWidth= 800;
                        this.ScreenHeight= 480;

                    }
                    else if (string_configType == "2")
                    {
                        situation.Type = "Formula - 480x272";
                        this.ScreenWidth= 480;
                        this.ScreenHeight= 272;
                    }
                    else if (string_configType == "3")
                    {
                        situation.Type = "Formula - 480x272";
                        this.ScreenWidth= 480;
                        this.ScreenHeight= 272;
                    }
                }
                else
                {
                    throw new Exception("Invalid Configuration File !");
                }
				//SCREEN 
				foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    // This try covers only the font and CAN nodes. An exception in a ConfigCan
                    // node abandons the rest of that node, such as the remaining gears and all
                    // emission frames, but keeps whatever was already added to canConfig. The
                    // screen check below still runs for the same node.
                    try
                    {
                        // Looks up the font family by friendly name in the document's font table.
                        // Every matching index is written, so the last match wins. With no match,
                        // both the document and the Situation keep their current font family.
                        // Labels are measured later with whichever index results.
                        if (node.Name.Equals("ConfigFont"))
                        {
                            string string_fF = node.Attributes["FontFamily"]?.InnerText;
                            for (int i = 0; i < _doc.tableFonts.Count(); i++)
                            {
                                if (_doc.tableFonts[i].sFriendlyName.Equals(string_fF))
                                {
                                    _doc.CurrentConfigFontFamily = i;
                                    situation.CurrentConfigFontFamily = i;
                                }
                            }
                        }
                        //CONFIGCAN
                        if (node.Name.Equals("ConfigCan"))
                        {
                            // Vitesse 0 maps to Speed 0 and Vitesse 1 to Speed 2. Other values
                            // leave Speed as the new CanConfiguration had it. Alignment is set to
                            // 0 for every ConfigCan node, and Multiplex is copied as raw text.
                            string string_Speed = node.Attributes["Vitesse"]?.InnerText;
                            if (string_Speed == "0")
                            {
                                canConfig.Speed = 0;
                            }
                            else if (string_Speed == "1")
                            {
                                canConfig.Speed = 2;
                            }
                            canConfig.Alignment = 0;
                            canConfig.Multiplexing = node.Attributes["Multiplex"]?.InnerText;
                            // The refresh period falls back to 0 when it is missing or not a whole
                            // number.
                            string string_refreshT = node.Attributes["Periode"]?.InnerText;
                            int refreshTime = 0;
                            int.TryParse(string_refreshT, out refreshTime);
                            canConfig.Period = refreshTime;
                            foreach (XmlNode config in node.ChildNodes)
                            {
                                if (config.Name.Equals("Reception"))
                                {
                                    foreach (XmlNode rxNode in config.ChildNodes)
                                    {
                                        GalvozaRxFrame rxFr = new GalvozaRxFrame();

                                        string string_cspEC = rxNode.Attributes["Identifier"]?.InnerText;
                                        int idCsp = 0;
                                        int.TryParse(string_cspEC, out idCsp);
                                        // Identifiers are stored as uppercase hex text with no
                                        // padding. For example, Identifier 256 becomes 100, 2015
                                        // becomes 7DF, and a missing or unreadable value becomes
                                        // 0.
                                        rxFr.ID = idCsp.ToString("X");
                                        canConfig.ListeRxFrames.Add(rxFr);
                                    }
                                }
                                if (config.Name.Equals("RappEng"))
                                {
                                    foreach (XmlNode gearNode in config.ChildNodes)
                                    {
                                        GalvozaGear eng = new GalvozaGear();
                                        string string_el = gearNode.Attributes["Value"]?.InnerText;
                                        int el = 0;
                                        int.TryParse(string_el, out el);
                                        eng.Value = el;
                                        string string_display = gearNode.Attributes["Display"]?.InnerText;
                                        // Only the first character of Display is kept. An empty
                                        // Display throws IndexOutOfRangeException and a missing
                                        // one throws NullReferenceException, and either abandons
                                        // the rest of this ConfigCan node.
                                        eng.Display = string_display[0];
                                        canConfig.ListeGears.Add(eng);
                                    }
                                }
                                if (config.Name.Equals("PosValeurs"))
                                {
                                    foreach (XmlNode bindNode in config.ChildNodes)
                                    {
                                        GalvozaBindValue bind = new GalvozaBindValue();
                                        bind.BindId = bindNode.Attributes["Inf"]?.InnerText;
                                        string string_channel = bindNode.Attributes["Binding"]?.InnerText;
                                        int converted = 0;
                                        int.TryParse(string_channel, out converted);
                                        // Binding channels get the same shift up by one used
                                        // elsewhere: 0 or a missing value becomes 1. Below -1 the
                                        // ushort conversion throws and abandons the rest of this
                                        // ConfigCan node.
                                        converted = converted + 1;
                                        bind.Channel = Convert.ToUInt16(converted);
                                        canConfig.ListeBindValues.Add(bind);
                                    }
                                }
                                if (config.Name.Equals("Emission"))
                                {
                                    foreach (XmlNode emissionNode in config.ChildNodes)
                                    {
                                        if (emissionNode.Name.Equals("Envois"))
                                        {
                                            foreach (XmlNode txNode in emissionNode.ChildNodes)
                                            {
                                                GalvozaTxFrame txFr = new GalvozaTxFrame();
                                                string string_cspE = txNode.Attributes["Identifier"]?.InnerText;
                                                int cspE = 0;
                                                int.TryParse(string_cspE, out cspE);
                                                txFr.ID = cspE.ToString("X");
                                                //NOT INTERESTING FOR M-DASH
                                                string string_enabled = txNode.Attributes["IsEnabled"]?.InnerText;
                                                // Transmit frames are stored as standard
                                                // identifiers, with IsExtended set to false whatever
                                                // the old node says.
                                                txFr.IsExtended = false;
                                                canConfig.ListeTxFrames.Add(txFr);
                                            }
                                        }
                                        if (emissionNode.Name.Equals("Requetes"))
                                        {
                                            foreach (XmlNode requestNode in emissionNode.ChildNodes)
                                            {
                                                GalvozaRequest req = new GalvozaRequest();
                                                string string_cspA = requestNode.Attributes["Identifier"]?.InnerText;
                                                int cspA = 0;
                                                int.TryParse(string_cspA, out cspA);
                                                req.ID = cspA.ToString("X");
                                                //CONVERT NUMBER TO BYTES
                                                string string_cspa = requestNode.Attributes["ValueW0"]?.InnerText;
                                                int w0 = 0;
                                                int.TryParse(string_cspa, out w0);
                                                // Each 16-bit word becomes two hex byte strings,
                                                // high byte first: ValueW0 4660 (0x1234) gives B0 12
                                                // and B1 34. The bytes come from a little-endian
                                                // int, so anything above the low 16 bits is dropped.
                                                // There is no zero padding, so 261 (0x0105) gives 1
                                                // and 5.
                                                byte[] w0Bytes = BitConverter.GetBytes(w0);
                                                int b00 = w0Bytes[1];
                                                int b01 = w0Bytes[0];
                                                string b0S0 = b00.ToString("X");
                                                string b1S0 = b01.ToString("X");
                                                req.B0 = b0S0;
                                                req.B1 = b1S0;
                                                //CONVERT NUMBER TO BYTES
                                                string string_cspb = requestNode.Attributes["ValueW1"]?.InnerText;
                                                int w1 = 0;
                                                int.TryParse(string_cspb, out w1);
                                                byte[] w1Bytes = BitConverter.GetBytes(w1);
                                                int b10 = w1Bytes[1];
                                                int b11 = w1Bytes[0];
                                                string b2S0 = b10.ToString("X");
                                                string b3S0 = b11.ToString("X");
                                                req.B2 = b2S0;
                                                req.B3 = b3S0;
                                                //CONVERT NUMBER TO BYTES
                                                string string_cspc = requestNode.Attributes["ValueW2"]?.InnerText;
                                                int w2 = 0;
                                                int.TryParse(string_cspc, out w2);
                                                byte[] w2Bytes = BitConverter.GetBytes(w2);
                                                int b20 = w2Bytes[1];
                                                int b21 = w2Bytes[0];
                                                string b4S0 = b20.ToString("X");
                                                string b5S0 = b21.ToString("X");
                                                req.B4 = b4S0;
                                                req.B5 = b5S0;
                                                //CONVERT NUMBER TO BYTES
                                                string string_cspd = requestNode.Attributes["ValueW3"]?.InnerText;
                                                int w3 = 0;
                                                int.TryParse(string_cspd, out w3);
                                                byte[] w3Bytes = BitConverter.GetBytes(w3);
                                                int b30 = w3Bytes[1];
                                                int b31 = w3Bytes[0];
                                                string b6S0 = b30.ToString("X");
                                                string b7S0 = b31.ToString("X");
                                                req.B6 = b6S0;
                                                req.B7 = b7S0;
                                                ushort freq;
                                                string string_isEnabled = requestNode.Attributes["IsEnabled"]?.InnerText;
                                                // IsEnabled 1 gives Freq 4 and anything else gives
                                                // 0. The request length is set to 8, matching the
                                                // four words written into B0 to B7.
                                                if (string_isEnabled == "1"){ freq = 4; }
                                                else{ freq = 0; }
                                                req.Freq = freq;
                                                req.Length = 8;
                                                canConfig.ListeRequests.Add(req);
                                            }
                                        }

                                    }
                                }

                            }
                        }
                    }
                    catch (Exception e)
                    {
                        GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : " + e.Message);
                        ListErrorImport.Add("Importation problem on the Can Configuration");
                    }
                    //SCREEN 
                    if (node.Name.Equals("Ecran"))
                    {
                        // The thumbnail is created before the try so the catch can name it. A
                        // failure anywhere in the screen itself, such as a bad background, drops
                        // the whole screen before it is added. Failures in single elements are
                        // caught below and leave the screen in place, and elements already placed
                        // in the Situation layers stay there either way.
                        GalvozaScreenThumbnail screen = new GalvozaScreenThumbnail();
                        try
                        {
                            // A null Name also takes this branch, because null differs from the
                            // splash-screen name.
                            if (node.Attributes["Name"]?.InnerText != "Ecran de démarrage")
                            {
                                // The first 14 characters of Background are dropped to leave the
                                // file name. A shorter value or a missing attribute throws and
                                // drops the screen. The name is checked against both the old and
                                // the new Backgrounds folder before any copy, so a name that
                                // resolves outside either folder also drops the screen.
                                string BGString = (node.Attributes["Background"]?.InnerText).Substring(14);
                                CheckFileInFolder(oldPath + @"\Backgrounds", BGString);
                                CheckFileInFolder(newPath + @"\Backgrounds", BGString);
                                string oldFilePath = @"\Backgrounds\" + BGString;
                                string newFilePath = @"\Backgrounds\" + BGString;
                                // The stored background path is relative and starts with the new
                                // configuration name, for example Car\Backgrounds\bg.bmp.
                                screen.BackgroundImage = nameConfV2param + newFilePath;
                                // The copy happens only when the source exists and the target does
                                // not. An image already in the new folder is kept as it is. A
                                // missing source is skipped without an error, and the screen still
                                // points at the new path.
                                if (File.Exists(oldPath + oldFilePath) && !File.Exists(newPath + newFilePath))
                                {
                                    File.Copy(oldPath + oldFilePath, newPath + newFilePath);
                                }
                                string attrName = node.Attributes["Name"]?.InnerText;
                                string nameSC = attrName;
                                screen.Name = nameSC;
                                // A repeated name gets the first free suffix from "_2" on.
                                if (situation.ScreenList.Any(x => x.Name == attrName))
                                {
                                    int nb = 2;
                                    while (situation.ScreenList.Any(x => x.Name == attrName + "_" + nb)) nb++;
                                    nameSC = nameSC + "_" + nb;
                                    screen.Name = nameSC;
                                }
                                else
                                {
                                    screen.Name = nameSC;
                                }
                                // Each recognised element type (Label, PImg, PFrame, Mask,
                                // Bargraph, Jauge, Analog, ProgressBar, Digits) is parsed in its
                                // own try, and other child names are ignored. An element gets an
                                // id and joins its layer only after every step succeeds, so a
                                // failed element consumes no id.
                                foreach (XmlNode graph in node.ChildNodes)
                                {
                                    //LABELS
                                    if (graph.Name.Equals("Label"))
                                    {
                                        GalvozaLabel label = new GalvozaLabel();
                                        try
                                        {
                                            string txt = graph.Attributes["Text"]?.InnerText;
                                            label.Text = txt;
                                            // Positions use ushort.TryParse, so a negative,
                                            // fractional or missing value becomes 0 instead of
                                            // failing the element.
                                            string string_posx = graph.Attributes["PosX"]?.InnerText;
                                            ushort pox = 0;
                                            ushort.TryParse(string_posx, out pox);
                                            label.PosX = pox;
                                            string string_posy = graph.Attributes["PosY"]?.InnerText;
                                            ushort poy = 0;
                                            ushort.TryParse(string_posy, out poy);
                                            label.PosY = poy;
                                            string string_police = graph.Attributes["Police"]?.InnerText;
                                            int police = 0;
                                            int.TryParse(string_police, out police);
                                            // Police is a 0-based size index and FontSizes is
                                            // 1-based, hence the +1 here and the -1 when indexing
                                            // pSizes below. A Police beyond the font's size table
                                            // throws and drops the label.
                                            police = police + 1;
                                            label.FontSizes = police;
                                            string string_bg = graph.Attributes["colorBackground"]?.InnerText;
                                            Int64 argb = 0;
                                            Int64.TryParse(string_bg, out argb);
                                            byte[] bytes = BitConverter.GetBytes(argb);
                                            Color bcolor = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
                                            label.BG = bcolor.ToArgb();
                                            string string_fg = graph.Attributes["colorS0"]?.InnerText;
                                            Int64 argb2 = 0;
                                            Int64.TryParse(string_fg, out argb2);
                                            byte[] bytes2 = BitConverter.GetBytes(argb2);
                                            Color fcolor = Color.FromArgb(bytes2[3], bytes2[2], bytes2[1], bytes2[0]);
                                            label.FG = fcolor.ToArgb();
                                            label.ZIndex = 10;
                                            // The label's box comes from the current font family:
                                            // its height is one character's height, and its width
                                            // is one character's width times the text length. A
                                            // null text throws here. For example, characters 16
                                            // high and 8 wide with the text SPEED give a 16 by 40
                                            // box.
                                            int cHeight = _doc.tableFonts[_doc.CurrentConfigFontFamily].pSizes[label.FontSizes - 1].iHeight;
                                            int cWidth = _doc.tableFonts[_doc.CurrentConfigFontFamily].pSizes[label.FontSizes - 1].iWidth * txt.Length;
                                            // A label that would run past the bottom or right edge
                                            // is moved back inside. On a 272-high screen, a label
                                            // at PosY 265 with height 16 would end at 281, so PosY
                                            // becomes 256. If the label is taller or wider than
                                            // the screen, the result is negative and
                                            // Convert.ToUInt16 throws, dropping the label. The
                                            // same happens whenever the screen size is still 0.
                                            if (poy + cHeight > this.ScreenHeight)
                                            {
                                                label.PosY = Convert.ToUInt16(this.ScreenHeight - cHeight);
                                            }
                                            if (pox + cWidth > this.ScreenWidth)
                                            {
                                                label.PosX = Convert.ToUInt16(this.ScreenWidth - cWidth);
                                            }
                                            label.Id = uniqueID;
                                            label.Width = (ushort)cWidth;
                                            label.Height = (ushort)cHeight;
                                            // The same id is stored on the element and in the
                                            // screen's object list, linking the screen to an
                                            // element held in the Situation's shared layer.
                                            screen.GraphicObjectList.Add(uniqueID);
                                            situation.LabelLayer.Add(label);
                                            uniqueID++;
                                        }
                                        catch (Exception e)
                                        {
                                            GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : LabelError : " + e.Message);
                                            ListErrorImport.Add("Importation problem on a Label on Screen : " + screen.Name);
                                        }
                                    }
                                    //LOGOS
                                    if (graph.Name.Equals("PImg"))
                                    {
                                        GalvozaLogo logo = new GalvozaLogo();
                                        try
                                        {
                                            // Drops a fixed 7-character prefix from Img to leave
                                            // the file name. Old images come from Imgs and go to
                                            // the new Logos folder, following the same rule as
                                            // backgrounds: copy only when the source exists and
                                            // the target does not.
                                            string imageName = (graph.Attributes["Img"]?.InnerText).Substring(7);
                                            CheckFileInFolder(oldPath + @"\Imgs", imageName);
                                            CheckFileInFolder(newPath + @"\Logos", imageName);
                                            string oldFilePath2 = @"\Imgs\" + imageName;
                                            string newFilePath2 = @"\Logos\" + imageName;
                                            logo.imageName = @"\" + imageName;
                                            if (File.Exists(oldPath + oldFilePath2) && !File.Exists(newPath + newFilePath2))
                                            {
                                                File.Copy(oldPath + oldFilePath2, newPath + newFilePath2);
                                            }
                                            string string_posx = graph.Attributes["PosX"]?.InnerText;
                                            ushort pox = 0;
                                            ushort.TryParse(string_posx, out pox);
                                            logo.PosX = pox;
                                            string string_posy = graph.Attributes["PosY"]?.InnerText;
                                            ushort poy = 0;
                                            ushort.TryParse(string_posy, out poy);
                                            logo.PosY = poy;
                                            // Logos get a fixed 200 by 200 box because no size is
                                            // read from the element. Unlike labels, they are not
                                            // clamped to the screen.
                                            logo.Height = 200;
                                            logo.Width = 200;
                                            logo.ZIndex = 10;
                                            logo.Id = uniqueID;
                                            screen.GraphicObjectList.Add(uniqueID);
                                            situation.LogoLayer.Add(logo);
                                            uniqueID++;
                                        }
                                        catch (Exception e)
                                        {
                                            GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : LogoError : " + e.Message);
                                            ListErrorImport.Add("Importation problem on a Logo on Screen : " + screen.Name);
                                        }
                                    }
                                    //FRAMES
                                    if (graph.Name.Equals("PFrame"))
                                    {
                                        GalvozaFrame frame = new GalvozaFrame();
                                        try
                                        {
                                            // Frames take their position and size straight from
                                            // the attributes, with no clamping to the screen size.
                                            string string_posx = graph.Attributes["PosX"]?.InnerText;
                                            ushort pox = 0;
                                            ushort.TryParse(string_posx, out pox);
                                            frame.PosX = pox;
                                            string string_posy = graph.Attributes["PosY"]?.InnerText;
                                            ushort poy = 0;
                                            ushort.TryParse(string_posy, out poy);
                                            frame.PosY = poy;
                                            string string_sizeX = graph.Attributes["Width"]?.InnerText;
                                            ushort sizeX = 0;
                                            ushort.TryParse(string_sizeX, out sizeX);
                                            frame.Width = sizeX;
                                            string string_sizeY = graph.Attributes["Height"]?.InnerText;
                                            ushort sizeY = 0;
                                            ushort.TryParse(string_sizeY, out sizeY);
                                            frame.Height = sizeY;
                                            string string_cR = graph.Attributes["CornerRadius"]?.InnerText;
                                            int cradius = 0;
                                            int.TryParse(string_cR, out cradius);
                                            frame.CornerRadius = cradius;
                                            string string_th = graph.Attributes["Thickness"]?.InnerText;
                                            int th = 0;
                                            int.TryParse(string_th, out th);
                                            frame.Thickness = th;
                                            string string_relief = graph.Attributes["DisplayRelief"]?.InnerText;
                                            bool relief = false;
                                            bool.TryParse(string_relief, out relief);
                                            frame.ReliefDisplay = relief;
                                            string string_bg = graph.Attributes["colorBackground"]?.InnerText;
                                            Int64 argb = 0;
                                            Int64.TryParse(string_bg, out argb);
                                            byte[] bytes = BitConverter.GetBytes(argb);
                                            Color bcolor = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
                                            frame.BG = bcolor.ToArgb();
                                            // The frame's foreground comes from colorS2, while
                                            // labels take theirs from colorS0. Both are decoded
                                            // the same way as the data colours.
                                            string string_fg = graph.Attributes["colorS2"]?.InnerText;
                                            Int64 argb2 = 0;
                                            Int64.TryParse(string_fg, out argb2);
                                            byte[] bytes2 = BitConverter.GetBytes(argb2);
                                            Color fcolor = Color.FromArgb(bytes2[3], bytes2[2], bytes2[1], bytes2[0]);
                                            frame.FG = fcolor.ToArgb();
                                            // Frames, gauges and needles get ZIndex 0, and the
                                            // other element types here get 10.
                                            frame.ZIndex = 0;
                                            frame.Id = uniqueID;
                                            screen.GraphicObjectList.Add(uniqueID);
                                            situation.FrameLayer.Add(frame);
                                            uniqueID++;
                                        }
                                        catch (Exception e)
                                        {
                                            GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : FrameError : " + e.Message);
                                            ListErrorImport.Add("Importation problem on a Frame on Screen : " + screen.Name);
                                        }
                                    }
                                    //MASKS
                                    if (graph.Name.Equals("Mask"))
                                    {
                                        GalvozaMask maskIm = new GalvozaMask();
                                        try
                                        {
                                            // Masks are converted rather than copied. The
                                            // 8-character prefix of the Mask attribute is dropped,
                                            // and the name's last four characters are replaced by
                                            // .png, so m1.bmp becomes m1.png. The old name is
                                            // checked in the old Masks folder and the PNG name in
                                            // the new one. A name shorter than four characters
                                            // throws and drops the mask.
                                            string imageName = (graph.Attributes["Mask"]?.InnerText).Substring(8);
                                            string oldFilePath2 = @"\Masks\" + imageName;
                                            string pngName = imageName.Substring(0, imageName.Length - 4) + ".png";
                                            CheckFileInFolder(oldPath + @"\Masks", imageName);
                                            CheckFileInFolder(newPath + @"\Masks", pngName);
                                            string newFilePath2 = @"\Masks\" + pngName;

                                            // Each pixel that is exactly opaque black stays opaque
                                            // black. Every other pixel, including near-black ones,
                                            // becomes fully transparent, so the PNG keeps only the
                                            // pure black shape. A missing or unreadable source
                                            // image throws here. Save writes over any PNG already
                                            // in the new folder, unlike the copy rule for
                                            // backgrounds and logos.
                                            Bitmap originalBitmap = new Bitmap(oldPath + oldFilePath2);
                                            Bitmap editedBitmap = new Bitmap(originalBitmap.Width, originalBitmap.Height);
                                            Color transparent = Color.FromArgb(0, 255, 255, 255);
                                            Color semiblack = Color.FromArgb(255, 0, 0, 0);
                                            for (int x = 0; x < originalBitmap.Width; x++)
                                            {
                                                for (int y = 0; y < originalBitmap.Height; y++)
                                                {
                                                    if (originalBitmap.GetPixel(x, y) == Color.FromArgb(255, 0, 0, 0))
                                                    {
                                                        editedBitmap.SetPixel(x, y, semiblack);
                                                    }
                                                    else
                                                    {
                                                        editedBitmap.SetPixel(x, y, transparent);
                                                    }
                                                }
                                            }
                                            editedBitmap.Save(newPath + newFilePath2, System.Drawing.Imaging.ImageFormat.Png);
                                            maskIm.imageName = @"\" + pngName;
                                            string string_posx = graph.Attributes["PosX"]?.InnerText;
                                            ushort pox = 0;
                                            ushort.TryParse(string_posx, out pox);
                                            maskIm.PosX = pox;
                                            string string_posy = graph.Attributes["PosY"]?.InnerText;
                                            ushort poy = 0;
                                            ushort.TryParse(string_posy, out poy);
                                            maskIm.PosY = poy;
                                            // The first child node holds the data binding.
                                            // "Source" is a 0-based index into ListDataDE1Name,
                                            // which holds one name per data entry, failed ones
                                            // included. A missing child or an index out of
                                            // range throws and fails this element alone.
                                            string string_dataconv = graph.FirstChild.Attributes["Source"]?.InnerText;
                                            int Dataconv = 0;
                                            int.TryParse(string_dataconv, out Dataconv);
                                            maskIm.Data = ListDataDE1Name[Dataconv];
                                            maskIm.ZIndex = 10;
                                            maskIm.Id = uniqueID;
                                            screen.GraphicObjectList.Add(uniqueID);
                                            situation.MaskLayer.Add(maskIm);
                                            uniqueID++;
                                        }
                                        catch (Exception e)
                                        {
                                            GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : MaskError : " + e.Message);
                                            ListErrorImport.Add("Importation problem on a Mask on Screen : " + screen.Name);
                                        }

                                    }
                                    //BARGRAPHS
                                    if (graph.Name.Equals("Bargraph"))
                                    {
                                        GalvozaBarGraph bGraph = new GalvozaBarGraph();
                                        try
                                        {
                                            string string_posx = graph.Attributes["PosX"]?.InnerText;
                                            ushort pox = 0;
                                            ushort.TryParse(string_posx, out pox);
                                            bGraph.PosX = pox;
                                            string string_posy = graph.Attributes["PosY"]?.InnerText;
                                            ushort poy = 0;
                                            ushort.TryParse(string_posy, out poy);
                                            bGraph.PosY = poy;
                                            string string_sizeX = graph.Attributes["Width"]?.InnerText;
                                            ushort sizeX = 0;
                                            ushort.TryParse(string_sizeX, out sizeX);
                                            bGraph.Width = sizeX;
                                            string string_sizeY = graph.Attributes["Height"]?.InnerText;
                                            ushort sizeY = 0;
                                            ushort.TryParse(string_sizeY, out sizeY);
                                            bGraph.Height = sizeY;
                                            string string_nbB = graph.Attributes["NbBars"]?.InnerText;
                                            int nbB = 0;
                                            int.TryParse(string_nbB, out nbB);
                                            bGraph.NbBars = nbB;
                                            // Type 0, 1 and 2 map to Horizontal, Vertical and
                                            // Curve. Any other value leaves GraphType as an empty
                                            // string.
                                            string string_type = graph.Attributes["Type"]?.InnerText;
                                            string gType = "";
                                            if (string_type == "0")
                                            {
                                                gType = "Horizontal";
                                            }
                                            if (string_type == "1")
                                            {
                                                gType = "Vertical";
                                            }
                                            if (string_type == "2")
                                            {
                                                gType = "Curve";
                                            }
                                            bGraph.GraphType = gType;

                                            string string_bg = graph.Attributes["colorBackground"]?.InnerText;
                                            Int64 argb = 0;
                                            Int64.TryParse(string_bg, out argb);
                                            byte[] bytes = BitConverter.GetBytes(argb);
                                            Color bcolor = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
                                            bGraph.BG = bcolor.ToArgb();
                                            string string_dataconv = graph.FirstChild.Attributes["Source"]?.InnerText;
                                            int Dataconv = 0;
                                            int.TryParse(string_dataconv, out Dataconv);
                                            bGraph.Data = ListDataDE1Name[Dataconv];
                                            // The element borrows the background of its data entry
                                            // only when it has no colorBackground attribute at
                                            // all, using the first entry whose name matches. An
                                            // attribute that is present but unreadable keeps the
                                            // transparent 0 set above. Gauges, needles, progress
                                            // bars and digits use the same fallback.
                                            if ((string_bg == null) && ImportedDatas.Any(x => x.Name == ListDataDE1Name[Dataconv]))
                                            {
                                                GalvozaDataVals FindData = ImportedDatas.First(x => x.Name == ListDataDE1Name[Dataconv]);
                                                bGraph.BG = FindData.BG;
                                            }
                                            bGraph.ZIndex = 10;
                                            bGraph.Id = uniqueID;
                                            screen.GraphicObjectList.Add(uniqueID);
                                            situation.BarGraphLayer.Add(bGraph);
                                            uniqueID++;
                                        }
                                        catch (Exception e)
                                        {
                                            GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : BarGraphError : " + e.Message);
                                            ListErrorImport.Add("Importation problem on a BarGraph on Screen : " + screen.Name);
                                        }
                                    }
                                    //JAUGES
                                    if (graph.Name.Equals("Jauge"))
                                    {
                                        GalvozaGauge gauge = new GalvozaGauge();
                                        try
                                        {
                                            string centerX = graph.Attributes["CenterX"]?.InnerText;
                                            string centerY = graph.Attributes["CenterY"]?.InnerText;
                                            string radX = graph.Attributes["RadiusX"]?.InnerText;
                                            string radY = graph.Attributes["RadiusY"]?.InnerText;
                                            //CONVERT TO INT
                                            int cX = 0;
                                            int cXcorr = 0;
                                            int.TryParse(centerX, out cX);
                                            int cY = 0;
                                            int cYcorr = 0;
                                            int.TryParse(centerY, out cY);
                                            int rX = 0;
                                            int rY = 0;
                                            int fWidth = 0;
                                            int fHeight = 0;
                                            int.TryParse(radX, out rX);
                                            int.TryParse(radY, out rY);
                                            // Gauges are stored as a bounding box: the top-left
                                            // corner is the centre minus the radius, and the size
                                            // is twice the radius. On a 480x272 screen, centre
                                            // (100, 50) and radius (80, 80) give a 160 by 160 box
                                            // at (20, -30), which the checks below move to (20,
                                            // 0).
                                            cXcorr = cX - rX;
                                            cYcorr = cY - rY;
                                            fWidth = 2 * rX;
                                            fHeight = 2 * rY;
                                            //FRAME VERIFIER
                                            if (fWidth > this.ScreenWidth) { fWidth = this.ScreenWidth; }
                                            // The box is first shrunk to the screen, then its
                                            // corner is pushed inside. On a 480-wide screen,
                                            // centre X 450 with radius 80 gives corner 370 and
                                            // width 160, which would end at 530, so the corner
                                            // becomes 320. A negative radius gives a negative
                                            // size, which the ushort conversion below rejects,
                                            // dropping the gauge.
                                            if (cXcorr < 0) { cXcorr = 0; }
                                            if ((cXcorr + fWidth) > this.ScreenWidth) { cXcorr = this.ScreenWidth - fWidth; }
                                            if (fHeight > this.ScreenHeight) { fHeight = this.ScreenHeight; }
                                            if (cYcorr < 0) { cYcorr = 0; }
                                            if ((cYcorr + fHeight) > this.ScreenHeight) { cYcorr = this.ScreenHeight - fHeight; }
                                            if (fWidth > this.ScreenWidth) { fWidth = this.ScreenWidth; }
                                            if (fHeight > this.ScreenHeight) { fHeight = this.ScreenHeight; }
                                            //QUICK CONVERSIONS
                                            ushort poxC = 0;
                                            ushort poyC = 0;
                                            ushort fWidthS = 0;
                                            ushort fHeightS = 0;
                                            poxC = Convert.ToUInt16(cXcorr);
                                            poyC = Convert.ToUInt16(cYcorr);
                                            fWidthS = Convert.ToUInt16(fWidth);
                                            fHeightS = Convert.ToUInt16(fHeight);
                                            gauge.PosX = poxC;
                                            gauge.PosY = poyC;
                                            gauge.Width = fWidthS;
                                            gauge.Height = fHeightS;
                                            string string_th = graph.Attributes["ThicknessX"]?.InnerText;
                                            int thick = 0;
                                            int.TryParse(string_th, out thick);
                                            gauge.Thickness = thick;
                                            string string_a1 = graph.Attributes["Angle1"]?.InnerText;
                                            int angle1 = 0;
                                            int.TryParse(string_a1, out angle1);
                                            gauge.Angle1 = angle1;
                                            string string_a2 = graph.Attributes["Angle2"]?.InnerText;
                                            int angle2 = 0;
                                            int.TryParse(string_a2, out angle2);
                                            gauge.Angle2 = angle2;
                                            string string_type = graph.Attributes["Type"]?.InnerText;
                                            // Type, ColorMode and FillDirectionInverted change the
                                            // gauge only when they hold one of the two expected
                                            // texts. Anything else, or a missing attribute, keeps
                                            // the value the new gauge started with.
                                            if (string_type == "1")
                                            {
                                                gauge.ContinuousGraph = true;
                                            }
                                            else if (string_type == "0")
                                            {
                                                gauge.ContinuousGraph = false;
                                            }
                                            string string_colorM = graph.Attributes["ColorMode"]?.InnerText;
                                            if (string_colorM == "1")
                                            {
                                                gauge.SolidColor = true;
                                            }
                                            else if (string_colorM == "0")
                                            {
                                                gauge.SolidColor = false;
                                            }
                                            string string_dir = graph.Attributes["FillDirectionInverted"]?.InnerText;
                                            if (string_dir == "true")
                                            {
                                                gauge.Direction = true;
                                            }
                                            else if (string_dir == "false")
                                            {
                                                gauge.Direction = false;
                                            }
                                            int nbbGauge = 0;
                                            int.TryParse(graph.Attributes["NbBars"]?.InnerText, out nbbGauge);
                                            gauge.NbBars = nbbGauge;
                                            string string_bg = graph.Attributes["colorBackground"]?.InnerText;
                                            Int64 argb = 0;
                                            Int64.TryParse(string_bg, out argb);
                                            byte[] bytes = BitConverter.GetBytes(argb);
                                            Color bcolor = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
                                            gauge.BG = bcolor.ToArgb();
                                            // The data binding comes from the first child, in the
                                            // same way as for masks, so a missing child or an
                                            // out-of-range index drops the gauge.
                                            string string_dataconv = graph.FirstChild.Attributes["Source"]?.InnerText;
                                            int Dataconv = 0;
                                            int.TryParse(string_dataconv, out Dataconv);
                                            gauge.Data = ListDataDE1Name[Dataconv];
                                            if ((string_bg == null) && ImportedDatas.Any(x => x.Name == ListDataDE1Name[Dataconv]))
                                            {
                                                GalvozaDataVals FindData = ImportedDatas.First(x => x.Name == ListDataDE1Name[Dataconv]);
                                                gauge.BG = FindData.BG;
                                            }
                                            gauge.ZIndex = 0;
                                            gauge.Id = uniqueID;
                                            screen.GraphicObjectList.Add(uniqueID);
                                            situation.GaugeLayer.Add(gauge);
                                            uniqueID++;
                                        }
                                        catch (Exception e)
                                        {
                                            GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : GaugeError : " + e.Message);
                                            ListErrorImport.Add("Importation problem on a Gauge on Screen : " + screen.Name);
                                        }
                                    }
                                    //NEEDLES
                                    if (graph.Name.Equals("Analog"))
                                    {
                                        GalvozaNeedle needle = new GalvozaNeedle();
                                        try
                                        {
                                            string centerX = graph.Attributes["CenterX"]?.InnerText;
                                            string centerY = graph.Attributes["CenterY"]?.InnerText;
                                            string radX = graph.Attributes["RadiusX"]?.InnerText;
                                            string radY = graph.Attributes["RadiusY"]?.InnerText;
                                            string positionx = graph.Attributes["PosX"]?.InnerText;
                                            string positiony = graph.Attributes["PosY"]?.InnerText;
                                            //CONVERT TO INT
                                            int cX = 0;
                                            int cXcorr = 0;
                                            int cpX = 0;
                                            int.TryParse(centerX, out cX);
                                            int cY = 0;
                                            int cYcorr = 0;
                                            int cpY = 0;
                                            int.TryParse(centerY, out cY);
                                            int rX = 0;
                                            int rY = 0;
                                            int fWidth = 0;
                                            int fHeight = 0;
                                            int.TryParse(radX, out rX);
                                            int.TryParse(radY, out rY);
                                            int posx = 0;
                                            int.TryParse(positionx, out posx);
                                            int posy;
                                            int.TryParse(positiony, out posy);
                                            // Unlike for gauges, the needle's centre is relative
                                            // to its PosX and PosY. For example, PosX 100, CenterX
                                            // 60 and RadiusX 50 put the centre at 160 and the box
                                            // at 110 with width 100. The same clamping as for
                                            // gauges follows.
                                            cpX = posx + cX;
                                            cpY = posy + cY;
                                            cXcorr = cpX - rX;
                                            cYcorr = cpY - rY;
                                            fWidth = 2 * rX;
                                            fHeight = 2 * rY;
                                            //FRAME VERIFIER
                                            if (fWidth > this.ScreenWidth) { fWidth = this.ScreenWidth; }
                                            if (cXcorr < 0) { cXcorr = 0; }
                                            if ((cXcorr + fWidth) > this.ScreenWidth) { cXcorr = this.ScreenWidth - fWidth; }
                                            if (fHeight > this.ScreenHeight) { fHeight = this.ScreenHeight; }
                                            if (cYcorr < 0) { cYcorr = 0; }
                                            if ((cYcorr + fHeight) > this.ScreenHeight) { cYcorr = this.ScreenHeight - fHeight; }
                                            if (fWidth > this.ScreenWidth) { fWidth = this.ScreenWidth; }
                                            if (fHeight > this.ScreenHeight) { fHeight = this.ScreenHeight; }
                                            //QUICK CONVERSIONS
                                            ushort poxC = 0;
                                            ushort poyC = 0;
                                            ushort fWidthS = 0;
                                            ushort fHeightS = 0;
                                            poxC = Convert.ToUInt16(cXcorr);
                                            poyC = Convert.ToUInt16(cYcorr);
                                            fWidthS = Convert.ToUInt16(fWidth);
                                            fHeightS = Convert.ToUInt16(fHeight);
                                            needle.PosX = poxC;
                                            needle.PosY = poyC;
                                            needle.Width = fWidthS;
                                            needle.Height = fHeightS;
                                            string string_sW = graph.Attributes["ThicknessX"]?.InnerText;
                                            int sW = 0;
                                            int.TryParse(string_sW, out sW);
                                            needle.NeedleAxeW = sW;
                                            string string_sH = graph.Attributes["ThicknessY"]?.InnerText;
                                            int sH = 0;
                                            int.TryParse(string_sH, out sH);
                                            needle.NeedleAxeH = sH;
                                            string string_a1 = graph.Attributes["Angle1"]?.InnerText;
                                            int angle1 = 0;
                                            int.TryParse(string_a1, out angle1);
                                            needle.Angle1 = angle1;
                                            string string_a2 = graph.Attributes["Angle2"]?.InnerText;
                                            int angle2 = 0;
                                            int.TryParse(string_a2, out angle2);
                                            needle.Angle2 = angle2;
                                            string string_dir = graph.Attributes["FillDirectionInverted"]?.InnerText;
                                            if (string_dir == "true")
                                            {
                                                needle.Direction = true;
                                            }
                                            else if (string_dir == "false")
                                            {
                                                needle.Direction = false;
                                            }
                                            // JaugeDisplayed is matched only as exact lowercase
                                            // true or false, and any other text keeps the default.
                                            // JaugeWeight and JaugePadding fall back to 0 when
                                            // missing.
                                            string string_GD = graph.Attributes["JaugeDisplayed"]?.InnerText;
                                            if (string_GD == "true")
                                            {
                                                needle.GaugeDisplay = true;
                                            }
                                            else if (string_GD == "false")
                                            {
                                                needle.GaugeDisplay = false;
                                            }
                                            int gW;
                                            int.TryParse(graph.Attributes["JaugeWeight"]?.InnerText, out gW);
                                            needle.GaugeWeight = gW;
                                            int gP;
                                            int.TryParse(graph.Attributes["JaugePadding"]?.InnerText, out gP);
                                            needle.GaugePadding = gP;
                                            string string_dataconv = graph.FirstChild.Attributes["Source"]?.InnerText;
                                            int Dataconv = 0;
                                            int.TryParse(string_dataconv, out Dataconv);
                                            needle.Data = ListDataDE1Name[Dataconv];
                                            string string_bg = graph.Attributes["colorBackground"]?.InnerText;
                                            Int64 argb = 0;
                                            Int64.TryParse(string_bg, out argb);
                                            byte[] bytes = BitConverter.GetBytes(argb);
                                            Color bcolor = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
                                            needle.BG = bcolor.ToArgb();
                                            if ((string_bg == null) && ImportedDatas.Any(x => x.Name == ListDataDE1Name[Dataconv]))
                                            {
                                                GalvozaDataVals FindData = ImportedDatas.First(x => x.Name == ListDataDE1Name[Dataconv]);
                                                needle.BG = FindData.BG;
                                            }
                                            needle.ZIndex = 0;
                                            needle.Id = uniqueID;
                                            screen.GraphicObjectList.Add(uniqueID);
                                            situation.NeedleLayer.Add(needle);
                                            uniqueID++;
                                        }
                                        catch (Exception e)
                                        {
                                            GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : NeedleError : " + e.Message);
                                            ListErrorImport.Add("Importation problem on a Needle on Screen : " + screen.Name);
                                        }
                                    }
                                    //PROGRESSBARS
                                    if (graph.Name.Equals("ProgressBar"))
                                    {
                                        GalvozaProgressBar pb = new GalvozaProgressBar();
                                        try
                                        {
                                            string string_posx = graph.Attributes["PosX"]?.InnerText;
                                            ushort pox = 0;
                                            ushort.TryParse(string_posx, out pox);
                                            pb.PosX = pox;
                                            string string_posy = graph.Attributes["PosY"]?.InnerText;
                                            ushort poy = 0;
                                            ushort.TryParse(string_posy, out poy);
                                            pb.PosY = poy;
                                            string string_sizeX = graph.Attributes["Width"]?.InnerText;
                                            ushort sizeX = 0;
                                            ushort.TryParse(string_sizeX, out sizeX);
                                            pb.Width = sizeX;
                                            string string_sizeY = graph.Attributes["Height"]?.InnerText;
                                            ushort sizeY = 0;
                                            ushort.TryParse(string_sizeY, out sizeY);
                                            pb.Height = sizeY;
                                            string string_dir = graph.Attributes["FillDirectionInverted"]?.InnerText;
                                            if (string_dir == "true")
                                            {
                                                pb.Direction = true;
                                            }
                                            else if (string_dir == "false")
                                            {
                                                pb.Direction = false;
                                            }
                                            // Type 0 means horizontal and 1 vertical. Other values
                                            // keep the progress bar's default orientation.
                                            string string_type = graph.Attributes["Type"]?.InnerText;
                                            if (string_type == "0")
                                            {
                                                pb.Horizontal = true;
                                            }
                                            else if (string_type == "1")
                                            {
                                                pb.Horizontal = false;
                                            }
                                            string string_colorM = graph.Attributes["ColorMode"]?.InnerText;
                                            if (string_colorM == "1")
                                            {
                                                pb.SolidColor = true;
                                            }
                                            else if (string_colorM == "0")
                                            {
                                                pb.SolidColor = false;
                                            }
                                            string string_dataconv = graph.FirstChild.Attributes["Source"]?.InnerText;
                                            int Dataconv = 0;
                                            int.TryParse(string_dataconv, out Dataconv);
                                            pb.Data = ListDataDE1Name[Dataconv];
                                            string string_bg = graph.Attributes["colorBackground"]?.InnerText;
                                            Int64 argb = 0;
                                            Int64.TryParse(string_bg, out argb);
                                            byte[] bytes = BitConverter.GetBytes(argb);
                                            Color bcolor = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
                                            pb.BG = bcolor.ToArgb();
                                            if ((string_bg == null) && ImportedDatas.Any(x => x.Name == ListDataDE1Name[Dataconv]))
                                            {
                                                GalvozaDataVals FindData = ImportedDatas.First(x => x.Name == ListDataDE1Name[Dataconv]);
                                                pb.BG = FindData.BG;
                                            }
                                            pb.ZIndex = 10;
                                            pb.Id = uniqueID;
                                            screen.GraphicObjectList.Add(uniqueID);
                                            situation.ProgressBarLayer.Add(pb);
                                            uniqueID++;
                                        }
                                        catch (Exception e)
                                        {
                                            GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : ProgressBarError : " + e.Message);
                                            ListErrorImport.Add("Importation problem on a ProgressBar on Screen : " + screen.Name);
                                        }
                                    }
                                    //DIGITS
                                    if (graph.Name.Equals("Digits"))
                                    {
                                        GalvozaDigit digit = new GalvozaDigit();
                                        try
                                        {
                                            string string_posx = graph.Attributes["PosX"]?.InnerText;
                                            ushort pox = 0;
                                            ushort.TryParse(string_posx, out pox);
                                            digit.PosX = pox;
                                            string string_posy = graph.Attributes["PosY"]?.InnerText;
                                            ushort poy = 0;
                                            ushort.TryParse(string_posy, out poy);
                                            digit.PosY = poy;
                                            string string_police = graph.Attributes["Police"]?.InnerText;
                                            int police = 0;
                                            int.TryParse(string_police, out police);
                                            police = police + 1;
                                            digit.FontSizes = police;
                                            string string_label = graph.Attributes["LabelDisplayed"]?.InnerText;
                                            bool label = false;
                                            bool.TryParse(string_label, out label);
                                            digit.DisplayLabel = label;
                                            string string_sourceT = graph.Attributes["BindingType"]?.InnerText;
                                            int sourceT = 0;
                                            int.TryParse(string_sourceT, out sourceT);
                                            // BindingType and FormatType are indices into the
                                            // shared lists of source types and digit formats. A
                                            // value outside its list throws and drops the digit,
                                            // and a missing value selects the first item.
                                            digit.SourceType = sourceTypeDatasInfos.ListeSourcesTypes[sourceT];
                                            string string_formatT = graph.Attributes["FormatType"]?.InnerText;
                                            int formatT = 0;
                                            int.TryParse(string_formatT, out formatT);
                                            digit.DigitFormat = digitFormatDatasInfos.ListedigitFormatDatas[formatT];
                                            string string_bg = graph.Attributes["colorBackground"]?.InnerText;
                                            Int64 argb = 0;
                                            Int64.TryParse(string_bg, out argb);
                                            byte[] bytes = BitConverter.GetBytes(argb);
                                            Color bcolor = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
                                            digit.BG = bcolor.ToArgb();
                                            string string_dataconv = graph.FirstChild.Attributes["Source"]?.InnerText;
                                            int Dataconv = 0;
                                            int.TryParse(string_dataconv, out Dataconv);
                                            digit.Data = ListDataDE1Name[Dataconv];
                                            if ((string_bg == null) && ImportedDatas.Any(x => x.Name == ListDataDE1Name[Dataconv]))
                                            {
                                                GalvozaDataVals FindData = ImportedDatas.First(x => x.Name == ListDataDE1Name[Dataconv]);
                                                digit.BG = FindData.BG;
                                            }
                                            //GET DATASIZES
                                            //CONVERT DATA
                                            int iPart = 0;
                                            int fPart = 0;
                                            int sign = 0;
                                            int dot = 0;
                                            GalvozaDataVals FindData2;
                                            // First throws when no imported data entry has the
                                            // bound name, so a digit needs a matching entry to
                                            // import at all. That entry's IntPart, FloatPart and
                                            // Sign set how many characters the value takes. For
                                            // example, IntPart 3, FloatPart 1 and signed give 3 +
                                            // 1 + 1 sign + 1 point = 6 characters.
                                            FindData2 = ImportedDatas.First(x => x.Name == ListDataDE1Name[Dataconv]);
                                            if (ImportedDatas.Any(x => x.Name == ListDataDE1Name[Dataconv]))
                                            {
                                                iPart = FindData2.IntPart;
                                                fPart = FindData2.FloatPart;
                                                if (FindData2.Sign) { sign = 1; }
                                                else { sign = 0; }
                                                if (fPart == 0) { dot = 0; }
                                                else { dot = 1; }
                                            }
                                            string string_labelA = graph.FirstChild.Attributes["LabelDisplayed"]?.InnerText;
                                            bool labelA = false;
                                            bool.TryParse(string_labelA, out labelA);
                                            // Digits are measured with font family 0, not the
                                            // family chosen from ConfigFont, at the size given by
                                            // Police + 1. With 8-pixel characters, the 6-character
                                            // example above is 48 pixels wide.
                                            int cHeight = _doc.tableFonts[0].pSizes[digit.FontSizes - 1].iHeight;
                                            int cWidth = _doc.tableFonts[0].pSizes[digit.FontSizes - 1].iWidth * (iPart + fPart + sign + dot);
                                            // The LabelDisplayed flag that widens the box is read
                                            // from the first child, while DisplayLabel came from
                                            // the element's own attribute. When the flag is set,
                                            // the data name is padded or cut to 8 characters, and
                                            // 8 more character widths plus 2 pixels are added: 48
                                            // + 64 + 2 = 114 with 8-pixel characters.
                                            if (labelA)
                                            {
                                                string txt = (FindData2.Name + "        ").Substring(0, 8);
                                                cWidth = cWidth + (_doc.tableFonts[0].pSizes[digit.FontSizes - 1].iWidth * txt.Length);
                                                cWidth = cWidth + 2;
                                            }
                                            // Uses the same edge clamping as labels, with the same
                                            // result when the digit is larger than the screen or
                                            // the screen size is 0.
                                            if (poy + cHeight > this.ScreenHeight)
                                            {
                                                digit.PosY = Convert.ToUInt16(this.ScreenHeight - cHeight);
                                            }
                                            if (pox + cWidth > this.ScreenWidth)
                                            {
                                                digit.PosX = Convert.ToUInt16(this.ScreenWidth - cWidth);
                                            }
                                            digit.ZIndex = 10;
                                            digit.Id = uniqueID;
                                            digit.Width = (ushort)cWidth;
                                            digit.Height = (ushort)cHeight;
                                            screen.GraphicObjectList.Add(uniqueID);
                                            situation.DigitLayer.Add(digit);
                                            uniqueID++;
                                        }
                                        catch (Exception e)
                                        {
                                            GalvozaLogger.Log("[GalvozaImportV1].loadCanconfigurationDE1() : DigitError : " + e.Message);
                                            ListErrorImport.Add("Importation problem on a Digit on Screen : " + screen.Name);
                                        }
                                    }
                                }
                                // LastIdUsed holds the next unused id, not the last one assigned.
                                // It is refreshed after each normal screen, and splash screens do
                                // not change it.
                                situation.LastIdUsed = uniqueID;
                                situation.ScreenList.Add(screen);
                            }
                            //SPLASHSCREEN
                            if (node.Attributes["Name"]?.InnerText == "Ecran de démarrage")
                            {
                                // Splash screens keep only their background and name, and their
                                // child nodes are not read as graphic elements.
                                string BGString = (node.Attributes["Background"]?.InnerText).Substring(14);
                                CheckFileInFolder(oldPath + @"\Backgrounds", BGString);
                                CheckFileInFolder(newPath + @"\Backgrounds", BGString);
                                string oldFilePath = @"\Backgrounds\" + BGString;
                                string newFilePath = @"\Backgrounds\" + BGString;
                                screen.BackgroundImage = nameConfV2param + newFilePath;
                                if (File.Exists(oldPath + oldFilePath) && !File.Exists(newPath + newFilePath))
                                {
                                    File.Copy(oldPath + oldFilePath, newPath + newFilePath);
                                }
                                string attrName = node.Attributes["Name"]?.InnerText;
                                string nameSC = attrName;
                                screen.Name = nameSC;
                                // TypeScreen 2 marks the splash screen. The same background
                                // copying and renaming as normal screens apply.
                                screen.TypeScreen = 2;

                                // Names are compared against every screen added so far, so a
                                // second splash screen is suffixed just like a repeated normal
                                // screen.
                                if (situation.ScreenList.Any(x => x.Name == attrName))
                                {
                                    int nb = 2;
                                    while (situation.ScreenList.Any(x => x.Name == attrName + "_" + nb)) nb++;
                                    nameSC = nameSC + "_" + nb;
                                    screen.Name = nameSC;
                                }
                                else
                                {
                                    screen.Name = nameSC;
                                }
                                situation.ScreenList.Add(screen);
                            }
                        }
                        catch (Exception e)
                        {
                            GalvozaLogger.Log("[GalvozaImportV1].loadScreenDE1() : " + e.Message);
                            // screen.Name may still be null here if the failure came before the
                            // name was read, for example from the background.
                            ListErrorImport.Add("Importation problem on Screen :" + screen.Name);
                        }
                    }
				}
                // ecuType is fixed to No ECU, and the Situation takes the new configuration name.
                // Each file is overwritten. The Situation is written before the CAN configuration,
                // so an exception while writing the first skips the second.
                situation.ecuType = "No ECU";
				situation.Name = nameConfV2param;
				StreamWriter writer;
				writer = new StreamWriter(newPath + @"\" + nameConfV2param + "_Situation.xml", false);
				XmlSerializer ser = new XmlSerializer(typeof(Situation));
				ser.Serialize(writer, situation);
				writer.Close();
				StreamWriter writer2;
                writer2 = new StreamWriter(newPath + @"\" + nameConfV2param + ".xml", false);
				XmlSerializer ser2 = new XmlSerializer(typeof(CanConfiguration));
				ser2.Serialize(writer2, canConfig);
				writer2.Close();
			}
			catch (Exception e)
			{
				GalvozaLogger.Log("[GalvozaImportV1].loadDataTableDE1() : " + e.Message);
				ListErrorImport.Add("Importation problem on CanConfig and Screens :" + e.Message);
			}


		}

		/// <summary>
		/// Reads the old LED table and writes it as an ObservableCollection of GalvozaLedVals to
		/// filePathV2.
		/// </summary>
		public void LoadLedTableDE1(string filePathV1, string filePathV2)
		{
			// Reads an old LED table in which each child node is one LED, and writes the converted
			// list. LED ids count only the LEDs that import, starting at 0, so a failed LED leaves
			// no gap in the numbering.
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
                doc.Load(filePathV1);
				int unikId = 0;
				ObservableCollection<GalvozaLedVals> ledTable = new ObservableCollection<GalvozaLedVals>();
				// A palette indexed by the old ColorS0 to ColorS2 values: eight opaque colours,
				// from 0 black through red, green, blue, cyan, magenta and yellow to 7 white. An
				// index outside 0 to 7 throws and drops the LED, and a missing index selects
				// black.
				List<int> Colors = new List<int> { Color.FromArgb(255, 0, 0, 0).ToArgb(), Color.FromArgb(255, 255, 0, 0).ToArgb(), Color.FromArgb(255, 0, 255, 0).ToArgb(), Color.FromArgb(255, 0, 0, 255).ToArgb(), Color.FromArgb(255, 0, 255, 255).ToArgb(), Color.FromArgb(255, 255, 0, 255).ToArgb(), Color.FromArgb(255, 255, 255, 0).ToArgb(), Color.FromArgb(255, 255, 255, 255).ToArgb() };
				foreach (XmlNode node in doc.DocumentElement.ChildNodes)
				{
					GalvozaLedVals ledVal = new GalvozaLedVals();
					try
					{
						// Old type 0 maps to 0 and binds a data channel, 1 maps to 2 and also
						// binds data, and 2 maps to 1 and binds a diag channel. Each binding gets
						// the shift up by one, so Source 4 becomes 5. Other types leave Type and
						// both bindings at their defaults, yet the LED is still added. The shift
						// runs first, so a Source below -1 fails the LED whatever its type.
						string string_type = node.Attributes["Type"]?.InnerText;
						int source = 0;
						int.TryParse(node.Attributes["Source"]?.InnerText, out source);
						source = source + 1;
						ushort converted = Convert.ToUInt16(source);
						if (string_type == "0")
						{
							ledVal.Type = 0;
							ledVal.BindingData = converted;
						}
						else if (string_type == "1")
						{
							ledVal.Type = 2;
							ledVal.BindingData = converted;
						}
						else if (string_type == "2")
						{
							ledVal.Type = 1;
							ledVal.BindingDiag = converted;
						}
						//CONVERSION TYPES
						string string_T0 = node.Attributes["ColorS0"]?.InnerText;
						int t0 = 0;
						int.TryParse(string_T0, out t0);
						ledVal.ColorT0 = Colors[t0];
						string string_T1 = node.Attributes["ColorS1"]?.InnerText;
						int t1 = 0;
						int.TryParse(string_T1, out t1);
						ledVal.ColorT1 = Colors[t1];
						string string_T2 = node.Attributes["ColorS2"]?.InnerText;
						int t2 = 0;
						int.TryParse(string_T2, out t2);
						ledVal.ColorT2 = Colors[t2];
						// Triggers are whole numbers here, so a decimal text such as 1.5 fails
						// int.TryParse and becomes 0.
						string string_Trig1 = node.Attributes["TriggerS1"]?.InnerText;
						int trig1 = 0;
						int.TryParse(string_Trig1, out trig1);
						ledVal.Trigger1 = trig1;
						string string_Trig2 = node.Attributes["TriggerS2"]?.InnerText;
						int trig2 = 0;
						int.TryParse(string_Trig2, out trig2);
						ledVal.Trigger2 = trig2;
						ledVal.ID = unikId;
						ledTable.Add(ledVal);
						unikId++;
					}
					catch (Exception e)
					{
						GalvozaLogger.Log("[GalvozaImportV1].loadLedTableDE1() : " + e.Message);
						// ID is assigned only at the end of the try, so this message shows the
						// value the LED started with, not its position in the table.
						ListErrorImport.Add("Importation problem on Led :" + ledVal.ID);
					}
				}
				//SAVING LEDTABLE IN CONFIG
				StreamWriter writer;
				// Overwrites filePathV2 with the LEDs that imported. Failed LEDs are not written.
				writer = new StreamWriter(filePathV2, false);

				XmlSerializer ser = new XmlSerializer(typeof(ObservableCollection<GalvozaLedVals>));
				ser.Serialize(writer, ledTable);
				writer.Close();

			}
			catch (Exception e)
			{
				GalvozaLogger.Log("[GalvozaImportV1].loadLedTableDE1() : " + e.Message);
				ListErrorImport.Add("Importation problem on LedTable :" + e.Message);
			}
		}

		/// <summary>
		/// Reads the old diag table and writes it as an ObservableCollection of GalvozaDiagVals to
		/// filePathV2.
		/// </summary>
		public void LoadDiagTableDE1(string filePathV1, string filePathV2)
		{
			// Diag entries that fail are left out of the written table, with no placeholder,
			// unlike failed data entries, which keep their position.
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
                doc.Load(filePathV1);

				ObservableCollection<GalvozaDiagVals> diagTable = new ObservableCollection<GalvozaDiagVals>();

				foreach (XmlNode node in doc.DocumentElement.ChildNodes)
				{
					GalvozaDiagVals diagVal = new GalvozaDiagVals();
					try
					{
						string Name = node.Attributes["Name"]?.InnerText;
						string attrName = Name;
						// Uses the same suffix rule as the data table, counted against the diags
						// already added. A second Oil becomes Oil_1, and a third becomes Oil_2
						// because Oil_1 is taken.
						if (diagTable.Any(x => x.Name == attrName))
						{
							int nb = diagTable.Count(x => x.Name == attrName);
							while (diagTable.Any(x => x.Name == Name + "_" + nb)) nb++;
							Name = Name + "_" + nb;
							diagVal.Name = Name;
						}
						else
						{
							diagVal.Name = Name;
						}
						diagVal.Description = node.Attributes["Msg"]?.InnerText;
						int mask = 0;
						// Mask and Priority fall back to 0 when missing. The mask must be decimal
						// text, because hex text does not parse as int.
						int.TryParse(node.Attributes["Mask"]?.InnerText, out mask);
						diagVal.Mask = mask;
						int source = 0;
						// Binding gets the shift up by one, so 0 becomes 1. Values below -1
						// overflow the ushort conversion and drop the diag.
						int.TryParse(node.Attributes["Binding"]?.InnerText, out source);
						source = source + 1;
						diagVal.Channel = Convert.ToUInt16(source);
						int priority = 0;
						int.TryParse(node.Attributes["Priority"]?.InnerText, out priority);
						diagVal.Priority = priority;
						diagTable.Add(diagVal);
					}
					catch (Exception e)
					{
						GalvozaLogger.Log("[GalvozaImportV1].loadDiagTableDE1() : " + e.Message);
						// diagVal.Name is set early, so the message usually carries the possibly
						// suffixed name. It stays unset if the failure came from reading Name
						// itself.
						ListErrorImport.Add("Importation problem on Diag :" + diagVal.Name);
					}
				}
				//SAVING DIAGTABLE IN CONFIG
				StreamWriter writer;
				writer = new StreamWriter(filePathV2, false);

				XmlSerializer ser = new XmlSerializer(typeof(ObservableCollection<GalvozaDiagVals>));
				ser.Serialize(writer, diagTable);
				writer.Close();

			}
			catch (Exception e)
			{
				GalvozaLogger.Log("[GalvozaImportV1].loadDiagTableDE1() : " + e.Message);
				ListErrorImport.Add("Importation problem on DiagTable :" + e.Message);
			}
		}

		/// <summary>
		/// Throws IOException when fileName, joined to folder, resolves to a path outside that
		/// folder. Callers then abandon the element or screen before any file is read, copied or
		/// written. It compares paths only and does not check that the file exists.
		/// </summary>
		private static void CheckFileInFolder(string folder, string fileName)
		{
			// The folder path is normalized to end in exactly one backslash, so a sibling such as
			// C:\Cfg\MasksOld is not taken as inside C:\Cfg\Masks. With folder C:\Cfg\Masks,
			// ..\Fonts\f.png resolves to C:\Cfg\Fonts\f.png, fails the prefix test and throws,
			// while m1.png resolves to C:\Cfg\Masks\m1.png and passes. The comparison ignores
			// letter case.
			string folderFull = Path.GetFullPath(folder + @"\").TrimEnd('\\') + @"\";
			string fileFull = Path.GetFullPath(folder + @"\" + fileName);
			if (!fileFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase))
			{
				throw new IOException("File outside of its folder : " + fileName);
			}
		}

		/// <summary>
		/// Shows every collected message in one dialog with an error icon and an OK button, and
		/// does nothing when the list is empty. It does not clear the list, so calling it again
		/// shows the same messages again.
		/// </summary>
		public void ErrorDisplay()
		{
			if (ListErrorImport.Count != 0)
			{
				string errorString = "";
				foreach (string error in ListErrorImport)
				{
					// Each message is preceded by a newline and followed by another, so messages
					// are separated by blank lines and the text starts with an empty line.
					errorString = errorString + "\n" + error;
					errorString = errorString + "\n";
				}
				MessageBox.Show(errorString, "Error during Importation", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
	}
}
