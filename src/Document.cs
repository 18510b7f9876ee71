using System;
using System.Xml.Serialization;
using DashEditor.BL;
using DashEditor.Model.Graphics;
using DashEditor.Utils;
using DashEditor.Views;

namespace DashEditor
{
    /// <summary>
    /// Handler signature for a screen delete event.
    /// </summary>
    public delegate void XapDeleteScreenDelegate(object sender, DashEditor.Utils.GalvozaDeleteScreenEvent e);
}

namespace DashEditor.Model
{
    /// <summary>
    /// Raised with no arguments when the document changes.
    /// </summary>
    public delegate void DocumentUpdated();

    /// <summary>
    /// The open document: the configuration tables (Config), the screens and widgets
    /// (Situation) and the view that shows them. Config and Situation are created once here and
    /// loading fills these same instances, so the handlers hooked on them stay valid.
    /// </summary>
    public partial class Document
    {
        public Config Config { get; }
        public Situation Situation { get; }
        public ScreenView ScreenView { get; }

        public Document(ScreenView screenViewParam)
        {
            ScreenView = screenViewParam;
            Situation = new Situation("", this);
            Config = new Config();
            try
            {
                LoadFonts(AppDomain.CurrentDomain.BaseDirectory + FONTS_FILE);
                LoadConfigSettings(AppDomain.CurrentDomain.BaseDirectory + CONFIGSETTINGS_FILE);
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[Document].Document() : " + e.Message);
            }
            LoadDataSourceItems();
        }

        /// <summary>
        /// Makes fontIndex the font of the configuration (saved with the situation) and applies it
        /// to every label and digit shown.
        /// </summary>
        public void SetFont(int fontIndex)
        {
            CurrentConfigFontFamily = fontIndex;
            Situation.CurrentConfigFontFamily = fontIndex;
            foreach (GalvozaLabel label in Situation.LabelLayer)
                if (label.Control != null) label.Control.SetFont(fontIndex);
            foreach (GalvozaDigit digit in Situation.DigitLayer)
                if (digit.Control != null) digit.Control.SetFont(fontIndex);
        }

        /// <summary>
        /// Takes the settings of the situation's type.
        /// </summary>
        public void SetConfigSettings()
        {
            SelectConfigSettings(Situation.Type);
        }

        public void LoadDataSourceItems()
        {
            try
            {
                ReadDataSourceItems(AppDomain.CurrentDomain.BaseDirectory + DATASOURCES_FILE);
            }
            catch (Exception e)
            {
                GalvozaLogger.Log("[Document].LoadDataSourceItems() : " + e.Message);
            }
            Config.ListeDataTable.DataSourceItems = DataSourceItems;
        }

        /// <summary>
        /// Builds the control of obj on the view. A dropped object is new: the factory gives it
        /// its position and Id, and the Id is added to the screen it was dropped on. A loaded
        /// object already has both.
        /// </summary>
        public void addComponent(IGalvozaGraphicObject obj, ScreenView screenViewParam, int layerIndex, ushort posX, ushort posY, GalvozaScreenThumbnail screen, bool dropped)
        {
            new XapObjectFactory(this).MakeComponent(obj, screenViewParam, layerIndex, posX, posY, dropped);
            if (dropped && screen != null)
                screen.GraphicObjectList.Add(obj.Id);
        }

        /// <summary>
        /// Removes obj from its layer and its Id from every screen.
        /// </summary>
        public void RemoveObjectFromDocument(IGalvozaGraphicObject obj)
        {
            Situation.LabelLayer.Remove(obj as GalvozaLabel);
            Situation.DigitLayer.Remove(obj as GalvozaDigit);
            Situation.BarGraphLayer.Remove(obj as GalvozaBarGraph);
            Situation.ProgressBarLayer.Remove(obj as GalvozaProgressBar);
            Situation.GaugeLayer.Remove(obj as GalvozaGauge);
            Situation.NeedleLayer.Remove(obj as GalvozaNeedle);
            Situation.MaskLayer.Remove(obj as GalvozaMask);
            Situation.FrameLayer.Remove(obj as GalvozaFrame);
            Situation.LogoLayer.Remove(obj as GalvozaLogo);
            Situation.GmeterLayer.Remove(obj as GalvozaGmeter);
            Situation.MapLayer.Remove(obj as GalvozaMap);
            Situation.CompositeLayer.Remove(obj as GalvozaComposite);
            foreach (GalvozaScreenThumbnail screen in Situation.ScreenList)
                screen.GraphicObjectList.Remove(obj.Id);
        }
    }
}
