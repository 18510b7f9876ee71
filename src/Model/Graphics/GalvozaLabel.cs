/*
 * Text label widget, black-backed, whose font size is chosen from a combo list.
 */
using DashEditor.Utils;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Fixed text. FontSizes is 1-based (1..11) into the sizes of the configuration's font.
    /// </summary>
    public class GalvozaLabel : GalvozaGraphicObject
    {
        private string _text = "Label";
        private int _fontSizes = 1;

        public GalvozaLabel()
        {
            // Black replaces the base grey background; a file load overwrites it with the saved
            // value.
            BG = unchecked((int)0xFF000000);
        }

        public override ObjectType Type { get { return ObjectType.Label; } }

        /// <summary>
        /// New labels read Label until edited.
        /// </summary>
        public string Text { get { return _text; } set { SetProperty(ref _text, value, "Text"); } }

        [ItemsSource(typeof(fontSizesItemSource))]
        public int FontSizes { get { return _fontSizes; } set { SetProperty(ref _fontSizes, value, "FontSizes"); } }
    }
}
