/*
 * Holds one dashboard configuration: twelve typed lists of graphic elements, the screens that
 * refer to those elements by id, and a few settings, tied to a Document that renders them. The
 * configuration is saved to and reloaded from an XML file through XmlSerializer.
 * loadGraphicComponents then matches each screen's ids against the lists and hands the matching
 * elements to the Document. ExportBinary writes one fixed-layout binary file per element kind plus
 * a screens file whose slots point into those files by list position. New elements get their ids
 * from a counter in AddObject, and the screens and loadGraphicComponents rely on those ids.
 */
using DashEditor.Model.DisplayObjects;
using DashEditor.Model.Graphics;
using DashEditor.Utils;
using DashEditor.ViewModel;
using DashEditor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;


namespace DashEditor.Model
{
    /// <summary>
    /// Aggregate for one configuration. Instances come either from the two-argument constructor,
    /// bound to a Document, or from XmlSerializer through the parameterless one, in which case _doc
    /// stays null.
    /// </summary>
    public class Situation
    {
        private String _Name;
        private String _Type;
        /// <summary>
        /// One list per element kind. An element's index in its list is the record position
        /// ExportBinary gives it in that kind's file, and the screens file refers to elements by
        /// that index, so the list order carries meaning in the export.
        /// </summary>
        private  List<GalvozaLabel> _LabelLayer = new List<GalvozaLabel>();
        private  List<GalvozaDigit> _DigitLayer = new List<GalvozaDigit>();
        private  List<GalvozaBarGraph> _BarGraphLayer = new List<GalvozaBarGraph>();
        private  List<GalvozaProgressBar> _ProgressBarLayer = new List<GalvozaProgressBar>();
        private  List<GalvozaGauge> _GaugeLayer = new List<GalvozaGauge>();
        private  List<GalvozaNeedle> _NeedleLayer = new List<GalvozaNeedle>();
        private  List<GalvozaMask> _MaskLayer = new List<GalvozaMask>();
        private  List<GalvozaFrame> _FrameLayer = new List<GalvozaFrame>();
        private  List<GalvozaLogo> _LogoLayer = new List<GalvozaLogo>();
        private  List<GalvozaGmeter> _GmeterLayer = new List<GalvozaGmeter>();
        private  List<GalvozaMap> _MapLayer = new List<GalvozaMap>();
        private  List<GalvozaComposite> _CompositeLayer = new List<GalvozaComposite>();
        /// <summary>
        /// Screens of the configuration. Each thumbnail keeps a list of element ids, not the
        /// elements themselves. Both loadGraphicComponents and the screens export resolve those
        /// ids.
        /// </summary>
        public ObservableCollection<GalvozaScreenThumbnail> ScreenList { get; set; } = new ObservableCollection<GalvozaScreenThumbnail>();
        /// <summary>
        /// Document that renders this configuration. It is private, so XmlSerializer neither writes
        /// nor reads it, and loadConfiguration keeps the existing one.
        /// </summary>
        private Document _doc;

        /// <summary>
        /// Public field, so it is part of the XML. loadConfiguration copies the loaded value both
        /// here and onto the Document.
        /// </summary>
        public int CurrentConfigFontFamily;
        private String _ecuType = "";
        /// <summary>
        /// Highest id handed out so far. AddObject increments before assigning, so from -1 the
        /// first id is 0, and after createNewSituation resets it to 0 the first id is 1.
        /// </summary>
        private int _LastIdUsed=-1;
        private bool _iscrypted;

        /// <summary>
        /// Each layer setter replaces the whole list reference. loadConfiguration uses this to
        /// adopt the deserialized lists, and createNewSituation uses it to clear them. AddObject
        /// goes to the backing fields directly.
        /// </summary>
        public List<GalvozaLabel> LabelLayer
        {
            get
            {
                return _LabelLayer;
            }

            set
            {
                _LabelLayer = value;
            }
        }

        public List<GalvozaDigit> DigitLayer
        {
            get
            {
                return _DigitLayer;
            }

            set
            {
                _DigitLayer = value;
            }
        }

        public List<GalvozaBarGraph> BarGraphLayer
        {
            get
            {
                return _BarGraphLayer;
            }

            set
            {
                _BarGraphLayer = value;
            }
        }

        public List<GalvozaProgressBar> ProgressBarLayer
        {
            get
            {
                return _ProgressBarLayer;
            }

            set
            {
                _ProgressBarLayer = value;
            }
        }

        public List<GalvozaGauge> GaugeLayer
        {
            get
            {
                return _GaugeLayer;
            }

            set
            {
                _GaugeLayer = value;
            }
        }

        public List<GalvozaNeedle> NeedleLayer
        {
            get
            {
                return _NeedleLayer;
            }

            set
            {
                _NeedleLayer = value;
            }
        }

        public List<GalvozaMask> MaskLayer
        {
            get
            {
                return _MaskLayer;
            }

            set
            {
                _MaskLayer = value;
            }
        }
        
        public List<GalvozaFrame> FrameLayer
        {
            get
            {
                return _FrameLayer;
            }

            set
            {
                _FrameLayer = value;
            }
        }

        public List<GalvozaLogo> LogoLayer
        {
            get
            {
                return _LogoLayer;
            }

            set
            {
                _LogoLayer = value;
            }
        }

        public List<GalvozaGmeter> GmeterLayer
        {
            get
            {
                return _GmeterLayer;
            }

            set
            {
                _GmeterLayer = value;
            }
        }

        public List<GalvozaMap> MapLayer
        {
            get
            {
                return _MapLayer;
            }

            set
            {
                _MapLayer = value;
            }
        }

        public List<GalvozaComposite> CompositeLayer
        {
            get
            {
                return _CompositeLayer;
            }

            set
            {
                _CompositeLayer = value;
            }
        }

        public String Name
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
            }
        }

        public String Type
        {
            get
            {
                return _Type;
            }

            set
            {
                _Type = value;
            }
        }

        public string ecuType
        {
            get
            {
                return _ecuType;
            }

            set
            {
                _ecuType = value;
            }
        }

        /// <summary>
        /// Serialized with the layers so that ids keep increasing across save and reload and do not
        /// collide with ids already stored in ScreenList.
        /// </summary>
        public int LastIdUsed
        {
            get
            {
                return _LastIdUsed;
            }

            set
            {
                _LastIdUsed = value;
            }
        }

        public bool iscrypted
        {
            get
            {
                return _iscrypted;
            }

            set
            {
                _iscrypted = value;
            }
        }

        /// <summary>
        /// Needed by XmlSerializer to build the instance it fills. Such an instance has no
        /// Document, so loadConfiguration and loadGraphicComponents on it reach _doc as null.
        /// </summary>
        public Situation() { }

        /// <summary>
        /// Binds the configuration to its Document. Only the name is set here; layers and screens
        /// start as the empty collections from the field initializers.
        /// </summary>
        public Situation( String name, Document docParam)
        {
            this._Name = name;
            this._doc = docParam;
        }

        /// <summary>
        /// Raised once loadGraphicComponents has placed every element, and by UpdateDocument.
        /// </summary>
        public event DocumentUpdated OnDocumentUpdated;

        /// <summary>
        /// Reads the XML at GalvozaPath.PATH_SITUATION and copies its contents onto this instance,
        /// keeping this instance's Document. Any failure is only logged. Then this instance is left
        /// as it was, or partly updated if the failure came after the copy began.
        /// </summary>
        public void loadConfiguration()
        {
            try
            {
                TextReader tr = new StreamReader(GalvozaPath.PATH_SITUATION, false);
                XmlSerializer serialiser = new XmlSerializer(typeof(Situation));
                // The deserialized instance is built through the parameterless constructor. Any
                // list the XML omits is therefore the empty one from its field initializer, not
                // null.
                Situation loadedSituation = (Situation)serialiser.Deserialize(tr);
                tr.Close();
                // List references are taken over from the throwaway instance rather than copied
                // element by element. Lists previously held here are dropped, along with any
                // references other objects kept to them.
                this.BarGraphLayer = loadedSituation.BarGraphLayer;
                this.DigitLayer = loadedSituation.DigitLayer;
                this.FrameLayer = loadedSituation.FrameLayer;
                this.GaugeLayer = loadedSituation.GaugeLayer;
                this.LabelLayer = loadedSituation.LabelLayer;
                this.LogoLayer = loadedSituation.LogoLayer;
                this.MaskLayer = loadedSituation.MaskLayer;
                this.NeedleLayer = loadedSituation.NeedleLayer;
                this.ProgressBarLayer = loadedSituation.ProgressBarLayer;
                this.GmeterLayer = loadedSituation.GmeterLayer;
                this.MapLayer = loadedSituation.MapLayer;
                this.CompositeLayer = loadedSituation.CompositeLayer;

                this.Name = loadedSituation.Name;
                this.Type = loadedSituation.Type;
                this.ecuType = loadedSituation.ecuType;
                this.iscrypted = loadedSituation.iscrypted;
                // ScreenList is replaced as a new collection object. Anything bound to the old
                // ObservableCollection keeps seeing the old one.
                this.ScreenList = loadedSituation.ScreenList;
                this.LastIdUsed = loadedSituation.LastIdUsed;
                // Written to the Document as well as to this instance, before SetConfigSettings
                // and the canvas resize run. Those two calls therefore come after every loaded
                // value is in place.
                this._doc.CurrentConfigFontFamily = loadedSituation.CurrentConfigFontFamily;
                this.CurrentConfigFontFamily = loadedSituation.CurrentConfigFontFamily;
              
                this._doc.SetConfigSettings();
                this._doc.ScreenView.ChangeGraphicObjectsCanvasSize();
                
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[GalvozaCanConfigurationViewModel].loadConfiguration() : " + e.Message);
            }
        }

        /// <summary>
        /// Invokes the event delegate directly. At least one handler must be attached, otherwise
        /// the call throws NullReferenceException.
        /// </summary>
        internal void UpdateDocument()
        {
            OnDocumentUpdated();
        }

        /// <summary>
        /// Places every stored element onto the Document's screen view. For each screen, and each
        /// id in that screen's GraphicObjectList, all twelve layers are scanned and each element
        /// with that id is passed to addComponent. It carries its own position and the owning
        /// screen. Ids with no matching element are skipped. An element listed on two screens is
        /// added once per screen. Any exception stops the loop, is logged, and skips the final
        /// event.
        /// </summary>
        public void loadGraphicComponents()
        {
            try
            {
                foreach (GalvozaScreenThumbnail item in ScreenList)
                {
                    foreach (int objectId in item.GraphicObjectList)
                    {
                        // The twelve scans are not stopped after a match. Because AddObject gives
                        // every element a fresh id, normally only one layer yields a hit for a
                        // given id.
                        foreach (var obj in BarGraphLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (GalvozaDigit obj in DigitLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in FrameLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in GaugeLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in LabelLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in LogoLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in MaskLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in NeedleLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in ProgressBarLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in GmeterLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in MapLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                        foreach (var obj in CompositeLayer)
                        {
                            if (obj.Id == objectId)
                            {
                                _doc.addComponent(obj, _doc.ScreenView, 0, obj.PosX, obj.PosY, item, false);
                            }
                        }
                    }
                }
                // Fired once, after all screens are populated, rather than once per element. If no
                // handler is attached this throws, and the catch below logs it.
                this.OnDocumentUpdated();
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[GalvozaCanConfigurationViewModel].loadGraphicComponents() : " + e.Message);
            }
        }

        /// <summary>
        /// Writes eleven per-kind files and a screens file. Each name is filePathParam with a
        /// suffix appended directly, so "C:\\out\\" gives "C:\\out\\Label.bin" and "C:\\out\\dash_"
        /// gives "C:\\out\\dash_Label.bin". Returns false on a null or empty path or on any
        /// exception. Files written before the exception stay on disk. FileMode.Create overwrites
        /// existing files.
        /// </summary>
        internal bool ExportBinary(String filePathParam)
        {
            // Fixed-width, zero-padded text slots: 16 bytes for the version, 64 for screen names
            // and backgrounds, 32 for element text and image names. A string whose UTF-8 form is
            // longer than its slot makes CopyTo throw. The export then stops and returns false.
            byte[] versionField = new byte[16];
            byte[] screenField = new byte[64];
            byte[] textField = new byte[32];
            
            try
            {
                if (filePathParam == null) return false;
                if (filePathParam.Equals(""))
                    return false;
                //LABELS
                using (var f = File.Open(filePathParam + "Label.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    // Every file starts with the same header: this 4-byte little-endian int, then
                    // the 16-byte field holding GALVOZA_EXPORT, then the element count.
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);

                    // Record count follows the header. Records are written in list order, so
                    // record n is LabelLayer[n], which is what the screens file indexes.
                    m.Write(this._LabelLayer.Count);
                    foreach (var obj in _LabelLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Height));
                        m.Write(Convert.ToInt32(obj.Width));
                        m.Write(obj.BG);
                        m.Write(obj.FG);
                        // FontSizes is stored minus one, so a stored 1 is written as 0.
                        m.Write(obj.FontSizes-1);
                        // Text "RPM" fills bytes 0 to 2 of the 32-byte slot, and the rest stay
                        // zero because the buffer is cleared after each record.
                        Encoding.UTF8.GetBytes(obj.Text).CopyTo(textField, 0);
                        m.Write(textField);
                        // Clearing is required: without it, a shorter text after "TEMPERATURE"
                        // would keep the old trailing bytes, so that "RPM" would come out as
                        // "RPMPERATURE".
                        Array.Clear(textField, 0, textField.Length);
                    }
                    m.Close();
                }

                //DIGITS
                using (var f = File.Open(filePathParam + "Digit.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._DigitLayer.Count);
                    foreach (var obj in _DigitLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Height));
                        m.Write(Convert.ToInt32(obj.Width));
                        m.Write(obj.BG);
                        m.Write(obj.FG);
                        m.Write(Convert.ToInt32(obj.SourceTable));
                        // The data reference is written as its position in canDataInfos.ListeData,
                        // or -1 if not found. Reordering that list changes what exported files
                        // mean.
                        m.Write(canDataInfos.ListeData.FindIndex(x => x.Equals(obj.Data)));
                        m.Write(obj.FontSizes-1);
                        m.Write(Convert.ToInt32(obj.DisplayLabel));
                        // Format and source type are likewise written as list positions, each -1
                        // when the value is absent from its list.
                        m.Write(digitFormatDatasInfos.ListedigitFormatDatas.FindIndex(x => x.Equals(obj.DigitFormat)));
                        m.Write(sourceTypeDatasInfos.ListeSourcesTypes.FindIndex(x => x.Equals(obj.SourceType)));
                    }
                    m.Close();
                }

                //BARGRAPHS
                using (var f = File.Open(filePathParam + "Bargraph.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._BarGraphLayer.Count);
                    foreach (var obj in _BarGraphLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Height));
                        m.Write(Convert.ToInt32(obj.Width));
                        m.Write(obj.BG);
                        m.Write(obj.FG);
                        m.Write(Convert.ToInt32(obj.SourceTable));
                        m.Write(canDataInfos.ListeData.FindIndex(x => x.Equals(obj.Data)));           
                        // Graph type is written as its index in
                        // graphTypeDatasInfos.ListegraphTypeDatas (-1 if absent), followed by the
                        // bar count.
                        m.Write(graphTypeDatasInfos.ListegraphTypeDatas.FindIndex(x => x.Equals(obj.GraphType)));
                        
                        m.Write(obj.NbBars);
                    }
                    m.Close();
                }

                //PROGRESSBARS
                using (var f = File.Open(filePathParam + "ProgBar.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._ProgressBarLayer.Count);
                    foreach (var obj in _ProgressBarLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Height));
                        m.Write(Convert.ToInt32(obj.Width));
                        m.Write(obj.BG);
                        m.Write(obj.FG);
                        m.Write(Convert.ToInt32(obj.SourceTable));
                        m.Write(canDataInfos.ListeData.FindIndex(x => x.Equals(obj.Data)));
                        // Boolean or enum settings are written as 4-byte ints through
                        // Convert.ToInt32, so true becomes 1.
                        m.Write(Convert.ToInt32(obj.Horizontal));
                        m.Write(Convert.ToInt32(obj.SolidColor));
                        m.Write(Convert.ToInt32(obj.Direction));
                    }
                    m.Close();
                }

                //GAUGES
                using (var f = File.Open(filePathParam + "Gauge.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._GaugeLayer.Count);
                    foreach (var obj in _GaugeLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Height));
                        m.Write(Convert.ToInt32(obj.Width));
                        m.Write(obj.BG);
                        m.Write(obj.FG);
                        m.Write(Convert.ToInt32(obj.SourceTable));
                        m.Write(canDataInfos.ListeData.FindIndex(x => x.Equals(obj.Data)));
                        // Before writing, the drawn object's center is recomputed from its current
                        // position and size and stored back on it. This export therefore changes
                        // the display object. PosX 100 and Width 50 give iCenterX 125. The `as`
                        // cast yields null for a non-DisplayDrawingObject, and the access then
                        // throws, so the export fails.
                        if (obj.Control != null) { (obj.Control.ObjDisplayed as DisplayDrawingObject).iCenterX = ((obj.Control.ObjDisplayed as DisplayDrawingObject).PosX + (obj.Control.ObjDisplayed as DisplayDrawingObject).Width / 2); }
                        if (obj.Control != null) { (obj.Control.ObjDisplayed as DisplayDrawingObject).iCenterY = ((obj.Control.ObjDisplayed as DisplayDrawingObject).PosY + (obj.Control.ObjDisplayed as DisplayDrawingObject).Height / 2); }
                        // Center and radii come from the on-screen control. Without one, each of
                        // the four fields is written as 0, so the record keeps its size.
                        if (obj.Control != null) { m.Write((obj.Control.ObjDisplayed as DisplayDrawingObject).iCenterX); } else { m.Write(0); }
                        if (obj.Control != null) { m.Write((obj.Control.ObjDisplayed as DisplayDrawingObject).iCenterY); } else { m.Write(0); }
                        if (obj.Control != null) { m.Write((obj.Control.ObjDisplayed as DisplayDrawingObject).radiusX); } else { m.Write(0); }
                        if (obj.Control != null) { m.Write((obj.Control.ObjDisplayed as DisplayDrawingObject).radiusY); } else { m.Write(0); }
                        m.Write(obj.Thickness);
                        m.Write(obj.Thickness);
                        m.Write(obj.Angle1);
                        m.Write(obj.Angle2);
                        m.Write(Convert.ToInt32(obj.Direction));
                        m.Write(Convert.ToInt32(obj.ContinuousGraph));
                        m.Write(Convert.ToInt32(obj.SolidColor));
                        m.Write(obj.NbBars);
                    }
                    m.Close();
                }

                //NEEDLES
                using (var f = File.Open(filePathParam + "Needle.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._NeedleLayer.Count);
                    foreach (var obj in _NeedleLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Height));
                        m.Write(Convert.ToInt32(obj.Width));
                        m.Write(obj.BG);
                        m.Write(obj.FG);
                        m.Write(Convert.ToInt32(obj.SourceTable));
                        m.Write(canDataInfos.ListeData.FindIndex(x => x.Equals(obj.Data)));
                        // Same center recomputation and write-back as for gauges, applied to the
                        // needle's displayed object.
                        if (obj.Control != null) { (obj.Control.ObjDisplayed as DisplayDrawingObject).iCenterX = ((obj.Control.ObjDisplayed as DisplayDrawingObject).PosX + (obj.Control.ObjDisplayed as DisplayDrawingObject).Width / 2); }
                        if (obj.Control != null) { (obj.Control.ObjDisplayed as DisplayDrawingObject).iCenterY = ((obj.Control.ObjDisplayed as DisplayDrawingObject).PosY + (obj.Control.ObjDisplayed as DisplayDrawingObject).Height / 2); }
                        if (obj.Control != null) { m.Write((obj.Control.ObjDisplayed as DisplayDrawingObject).iCenterX); } else { m.Write(0); }
                        if (obj.Control != null) { m.Write((obj.Control.ObjDisplayed as DisplayDrawingObject).iCenterY); } else { m.Write(0); }
                        if (obj.Control != null) { m.Write((obj.Control.ObjDisplayed as DisplayDrawingObject).radiusX); } else { m.Write(0); }
                        if (obj.Control != null) { m.Write((obj.Control.ObjDisplayed as DisplayDrawingObject).radiusY); } else { m.Write(0); }
                        m.Write(obj.Angle1);
                        m.Write(obj.Angle2);
                        m.Write(Convert.ToInt32(obj.Direction));
                        m.Write(Convert.ToInt32(obj.GaugeDisplay));
                        m.Write(obj.GaugePadding);
                        m.Write(obj.GaugeWeight);
                        m.Write(obj.NeedleAxeW);
                        m.Write(obj.NeedleAxeH);
                    }
                    m.Close();
                }

                //MASKS
                using (var f = File.Open(filePathParam + "Mask.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._MaskLayer.Count);
                    foreach (var obj in _MaskLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Height));
                        m.Write(Convert.ToInt32(obj.Width));
                        // Image name is exported with .png replaced by .bmp and with everything up
                        // to the first backslash dropped. "masks\\tach.png" becomes "tach.bmp",
                        // while "a\\b\\c.png" keeps "b\\c.bmp", since only the first separator is
                        // used.
                        var name = obj.imageName.Replace(".png", ".bmp");
                        if (name.Contains("\\"))
                            Encoding.UTF8.GetBytes(name.Substring(name.IndexOf("\\") + 1)).CopyTo(textField, 0);
                        else Encoding.UTF8.GetBytes(name).CopyTo(textField, 0);
                        m.Write(textField);
                        Array.Clear(textField, 0, textField.Length);
                        m.Write(Convert.ToInt32(obj.SourceTable));
                        m.Write(canDataInfos.ListeData.FindIndex(x => x.Equals(obj.Data)));
                    }
                    m.Close();
                }

                //FRAMES
                using (var f = File.Open(filePathParam + "Frame.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._FrameLayer.Count);
                    foreach (var obj in _FrameLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Height));
                        m.Write(Convert.ToInt32(obj.Width));
                        m.Write(obj.BG);
                        m.Write(obj.FG);
                        m.Write(obj.CornerRadius);
                        m.Write(obj.Thickness);
                        m.Write(obj.ReliefPadding);
                        m.Write(Convert.ToInt32(obj.ReliefDisplay));
                    }
                    m.Close();
                }

                //LOGOS
                using (var f = File.Open(filePathParam + "Logo.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._LogoLayer.Count);
                    foreach (var obj in _LogoLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Height));
                        m.Write(Convert.ToInt32(obj.Width));
                        // Logos map .bmp to .dat and use the same first-backslash trimming.
                        var name = obj.imageName.Replace(".bmp", ".dat");
                        if (name.Contains("\\"))
                            Encoding.UTF8.GetBytes(name.Substring(name.IndexOf("\\") + 1)).CopyTo(textField, 0);
                        else Encoding.UTF8.GetBytes(name).CopyTo(textField, 0);
                        m.Write(textField);
                        Array.Clear(textField, 0, textField.Length);
                    }
                    m.Close();
                }

                //GMETERS
                using (var f = File.Open(filePathParam + "Gmeter.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._GmeterLayer.Count);
                    foreach (var obj in _GmeterLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        m.Write(Convert.ToInt32(obj.Width));
                        // BG and FG pass through Convert.ToInt32 here, unlike most other kinds, so
                        // they take 4 bytes whatever their stored type.
                        m.Write(Convert.ToInt32(obj.BG));
                        m.Write(Convert.ToInt32(obj.FG));
                        m.Write(canDataInfos.ListeData.FindIndex(x => x.Equals(obj.Data)));
                        m.Write(canDataInfos.ListeData.FindIndex(x => x.Equals(obj.Data2)));

                    }
                    m.Close();
                }
                
                //MAPS
                using (var f = File.Open(filePathParam + "Map.bin", FileMode.Create))
                {
                    var m = new BinaryWriter(f, Encoding.UTF8);
                    m.Write(0x502058);
                    Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                    m.Write(versionField);
                    Array.Clear(versionField, 0, versionField.Length);
                    m.Write(this._MapLayer.Count);
                    foreach (var obj in _MapLayer)
                    {
                        m.Write(Convert.ToInt32(obj.PosX));
                        m.Write(Convert.ToInt32(obj.PosY));
                        // Map records hold only position and width.
                        m.Write(Convert.ToInt32(obj.Width));
                    }
                    m.Close();
                }
                //ECRANS
                {
                    using (var f = File.Open(filePathParam + "Screens.bin", FileMode.Create))
                    {
                        var m = new BinaryWriter(f, Encoding.UTF8);
                        m.Write(0x502058);
                        Encoding.UTF8.GetBytes(GalvozaPath.GALVOZA_EXPORT).CopyTo(versionField, 0);
                        m.Write(versionField);
                        Array.Clear(versionField, 0, versionField.Length);
                        // Screens are read through the Document's Situation, not this instance.
                        // The two are the same list only while the Document holds this Situation.
                        m.Write(this._doc.Situation.ScreenList.Count);
                        foreach (var screen in _doc.Situation.ScreenList)
                        {
                            // Screen name goes into a 64-byte slot, cleared after use so the
                            // background name written into the same buffer next starts from zeros.
                            Encoding.UTF8.GetBytes(screen.Name).CopyTo(screenField, 0);
                            m.Write(screenField);
                            Array.Clear(screenField, 0, screenField.Length);
                            // Keeps only the text after the last backslash and maps .bmp to .dat.
                            // "C:\\img\\bg.bmp" becomes "bg.dat". With no backslash, LastIndexOf
                            // gives -1 and the whole name is kept.
                            var backgroundName = screen.BackgroundImage.Substring(screen.BackgroundImage.LastIndexOf('\\') + 1, screen.BackgroundImage.Length - 1 - screen.BackgroundImage.LastIndexOf('\\')).Replace(".bmp", ".dat");
                            {
                                Encoding.UTF8.GetBytes(backgroundName).CopyTo(screenField, 0);
                                m.Write(screenField);
                                Array.Clear(screenField, 0, screenField.Length);
                            }
                            m.Write(screen.TypeScreen);
                            // The real id count is written, yet exactly 100 slots of three ints
                            // follow. Every screen record therefore has the same length, and only
                            // the first 100 ids get slots.
                            m.Write(screen.GraphicObjectList.Count);
                            // Each slot holds the element's index in its kind's list (and so its
                            // record number in that file), its ObjectType as an int, and its
                            // ZIndex.
                            for (int i = 0; i < 100; i++)
                            {
                                if (i < screen.GraphicObjectList.Count)
                                {
                                    // Ids are resolved through the screen view's placed objects,
                                    // so an element must have been added to the view, as
                                    // loadGraphicComponents does, to be exported here.
                                    var movableObject = _doc.ScreenView.getScreenObjectById(screen.GraphicObjectList[i]);
                                    if (movableObject != null)
                                    {
                                        // Stays -1 for any type without a case below, including
                                        // composites. The type and ZIndex are still written for
                                        // them.
                                        int layerElementIndex = -1;
                                        switch (movableObject.ObjDisplayed.XapParent.Type)
                                        {
                                            case ObjectType.Label: layerElementIndex = this.LabelLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.Digit: layerElementIndex = this.DigitLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.BarGraph: layerElementIndex = this.BarGraphLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.Gauge: layerElementIndex = this.GaugeLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.ProgressBar: layerElementIndex = this.ProgressBarLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.Needle: layerElementIndex = this.NeedleLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.Mask: layerElementIndex = this.MaskLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.Frame: layerElementIndex = this.FrameLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.Logo: layerElementIndex = this.LogoLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.Gmeter: layerElementIndex = this.GmeterLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                            case ObjectType.Map: layerElementIndex = this.MapLayer.FindIndex(x => x.Id.Equals(movableObject.ObjDisplayed.XapParent.Id)); break;
                                        }
                                        m.Write(layerElementIndex);
                                        m.Write((int)movableObject.ObjDisplayed.XapParent.Type);
                                        m.Write(movableObject.ObjDisplayed.XapParent.ZIndex);
                                    }
                                    else
                                    {
                                        // An id with no placed object fills its slot with -1 in
                                        // all three fields, as unused slots do.
                                        m.Write(-1);
                                        m.Write(-1);
                                        m.Write(-1);
                                    }
                                }
                                else
                                {
                                    m.Write(-1);
                                    m.Write(-1);
                                    m.Write(-1);
                                }
                            }
                        }
                        m.Close();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Logged with the message only. The false result tells the caller the export is
                // incomplete.
                GalvozaLogger.Log("[CanConfiguration].ExportBinary() : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes every public read/write property and public field to PATH_SITUATION, replacing
        /// the file. The Document, event handlers and private fields are not written.
        /// </summary>
        public void saveConfiguration()
        {
            try
            {
                // The path is the static GalvozaPath.PATH_SITUATION, shared with
                // loadConfiguration. Whatever last set it decides which file both use.
                TextWriter tw = new StreamWriter(GalvozaPath.PATH_SITUATION, false);
                XmlSerializer serialiser = new XmlSerializer(typeof(Situation));
                serialiser.Serialize(tw, this);
                tw.Close();
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[GalvozaCanConfigurationViewModel].SerializeCanConfiguration() : " + e.Message);
            }
        }

        /// <summary>
        /// Starts a fresh configuration by clearing state, pointing the shared path at a per-name
        /// file, saving, then reloading and placing components. The reload is what gives back
        /// usable empty collections.
        /// </summary>
        public void createNewSituation(String nameParam, String typeParam, String ecuParam)
        {
            //Layers
            this.BarGraphLayer = null;
            // Layers are nulled rather than cleared. The save writes no list elements for them,
            // and the reload then assigns the deserialized instance's lists, which come from its
            // field initializers.
            this.DigitLayer = null;
            this.FrameLayer = null;
            this.GaugeLayer = null;
            this.LabelLayer = null;
            this.LogoLayer = null;
            this.MaskLayer = null;
            this.NeedleLayer = null;
            this.ProgressBarLayer = null;
            this.GmeterLayer = null;
            this.MapLayer = null;
            this.CompositeLayer = null;

            this.iscrypted = false;
            // A null ScreenList is written as nothing, so the reload also yields a new empty
            // collection here.
            this.ScreenList = null;
            // Reset to 0 before the save, so the reload keeps 0 and the first AddObject returns id
            // 1.
            this._LastIdUsed = 0;
            this.Name = nameParam;
            this.Type = typeParam;
            this.ecuType = ecuParam;
            // A name "Demo" gives PATH_CONFIGS + "Demo\\Demo_Situation.xml". Because the path is
            // static, every later save or load goes to this file.
            GalvozaPath.PATH_SITUATION = GalvozaPath.PATH_CONFIGS + nameParam + "\\" + nameParam + "_Situation.xml";
            this.saveConfiguration();
            // The reload goes through the same path just written. If the save failed, only a log
            // entry is left, and the reload reads whatever file is at that path.
            this.loadConfiguration();
            this.loadGraphicComponents();
        }
        
        /// <summary>
        /// Gives the element the next id and files it under its layer. Ids are never reused:
        /// removing elements does not lower the counter.
        /// </summary>
        public long AddObject(IGalvozaGraphicObject obj)
        {
            this._LastIdUsed++;
            obj.Id = this._LastIdUsed;
            // Exact type comparison, so a subclass of any listed type matches no branch. It is
            // still given an id but added to no layer.
            if (obj.GetType() == typeof(GalvozaLabel))
                this._LabelLayer.Add(obj as GalvozaLabel);
            if (obj.GetType() == typeof(GalvozaDigit))
                this._DigitLayer.Add(obj as GalvozaDigit);
            if (obj.GetType() == typeof(GalvozaBarGraph))
                this._BarGraphLayer.Add(obj as GalvozaBarGraph);
            if (obj.GetType() == typeof(GalvozaProgressBar))
                this._ProgressBarLayer.Add(obj as GalvozaProgressBar);
            if (obj.GetType() == typeof(GalvozaGauge))
                this._GaugeLayer.Add(obj as GalvozaGauge);
            if (obj.GetType() == typeof(GalvozaNeedle))
                this._NeedleLayer.Add(obj as GalvozaNeedle);
            if (obj.GetType() == typeof(GalvozaMask))
                this._MaskLayer.Add(obj as GalvozaMask);
            if (obj.GetType() == typeof(GalvozaFrame))
                this._FrameLayer.Add(obj as GalvozaFrame);
            if (obj.GetType() == typeof(GalvozaLogo))
                this._LogoLayer.Add(obj as GalvozaLogo);
            if (obj.GetType() == typeof(GalvozaGmeter))
                this._GmeterLayer.Add(obj as GalvozaGmeter);
            if (obj.GetType() == typeof(GalvozaMap))
                this._MapLayer.Add(obj as GalvozaMap);
            if (obj.GetType() == typeof(GalvozaComposite))
                this._CompositeLayer.Add(obj as GalvozaComposite);
            // Returns the assigned id, which screens store in GraphicObjectList to refer to this
            // element.
            return obj.Id;
        }
    }
}
