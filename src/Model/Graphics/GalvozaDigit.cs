/*
 * Text widget whose settings are property-grid fields: the font size, format and source type
 * combos take their choices from the item-source classes, and each setter goes through
 * SetProperty, so only a real change notifies listeners.
 */
using DashEditor.Utils;
using System.ComponentModel;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Value of a data channel shown as text, in the format DigitFormat names, optionally after
    /// the data name (DisplayLabel).
    /// </summary>
    public class GalvozaDigit : GalvozaGraphicObject
    {
        private int _fontSizes = 1;
        private bool _displayLabel;
        private string _digitFormat = "NUMBER";
        private string _sourceType = "ACTUAL";
        private int _sourceTable;

        public GalvozaDigit()
        {
            // Opaque black background, replacing the base class's grey default; a loaded file
            // still overwrites it with the saved value.
            BG = unchecked((int)0xFF000000);
        }

        public override ObjectType Type { get { return ObjectType.Digit; } }

        [ItemsSource(typeof(fontSizesItemSource))]
        public int FontSizes { get { return _fontSizes; } set { SetProperty(ref _fontSizes, value, "FontSizes"); } }

        public bool DisplayLabel { get { return _displayLabel; } set { SetProperty(ref _displayLabel, value, "DisplayLabel"); } }

        [ItemsSource(typeof(digitFormatItemSource))]
        public string DigitFormat { get { return _digitFormat; } set { SetProperty(ref _digitFormat, value, "DigitFormat"); } }

        [ItemsSource(typeof(sourceTypeItemSource))]
        public string SourceType { get { return _sourceType; } set { SetProperty(ref _sourceType, value, "SourceType"); } }

        public int SourceTable { get { return _sourceTable; } set { SetProperty(ref _sourceTable, value, "SourceTable"); } }

        /// <summary>
        /// Runtime value only: it is not written to the XML file and is hidden from the property
        /// grid.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public double Value { get; set; }
    }
}
