/*
 * Shows a data value in a WPF label with a companion name label, colours both by the band the
 * value falls in, and takes fonts from the document's font table. The constructor starts at size
 * index 1 with the document's current font family. UpdateColors always sets the background from BG
 * and adds band colours only when XapData is present. SetFont changes the family and size, then
 * calls SetSize and UpdateDisplay so the layout follows the new font.
 */
using System.Windows.Controls;
using System.Windows.Media;

using System.Windows;

using DashEditor.Model.Graphics;
using DashEditor.Views;


namespace DashEditor.Model.DisplayObjects
{
    /// <summary>
    /// A text widget whose value label lblText and name label lblDataName are coloured by the same alarm
    /// and warning bands as the progress bar.
    /// </summary>
    public class DisplayTextObject : DisplayObject
    {
        public Label lblText;
        public Label lblDataName;
        public string sLabel;
        /// <summary>
        /// Index into the current font's pSizes table. It starts at 1, and SetFont lowers it when a
        /// font has fewer sizes.
        /// </summary>
        public int iFontSizeType;
        /// <summary>
        /// Index into the document's tableFonts. SetFont changes it only after a font has been
        /// applied.
        /// </summary>
        public int iFontFamily;

        internal int h;
        internal int w;

        public DisplayTextObject(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {
            this.iFontSizeType = 1;
            this.iFontFamily = _screenParam._doc.CurrentConfigFontFamily;
        }

        public override void UpdateColors()
        {
            // Unlike the band colour, the background keeps the top byte of BG as its alpha.
            _colorBG.R = (byte)((this.XapParent.BG & 0x00FF0000) >> 16);
            _colorBG.G = (byte)((this.XapParent.BG & 0x0000FF00) >> 8);
            _colorBG.B = (byte)((this.XapParent.BG & 0x000000FF) >> 0);
            _colorBG.A = (byte)((this.XapParent.BG & 0xFF000000) >> 24);
            this.lblText.Background = new System.Windows.Media.SolidColorBrush(_colorBG);

            // Without XapData only the background is set, and both labels keep their earlier band
            // colours.
            if (this.XapData == null)
            {
                return;
            }

            // These are the same bands as the progress bar. With thresholds 10, 20, 80 and 90, a
            // value of 5 picks AL, and a value of exactly 20 picks N because each lower bound is
            // inclusive.
            if (valueXapData < this.XapData.ALVal)
            {
                _color.R = (byte)((this.XapData.AL & 0x00FF0000) >> 16);
                _color.G = (byte)((this.XapData.AL & 0x0000FF00) >> 8);
                _color.B = (byte)((this.XapData.AL & 0x000000FF) >> 0);
                _color.A = 255;
            }
            else if (valueXapData >= this.XapData.ALVal && valueXapData < this.XapData.WLVal)
            {
                _color.R = (byte)((this.XapData.WL & 0x00FF0000) >> 16);
                _color.G = (byte)((this.XapData.WL & 0x0000FF00) >> 8);
                _color.B = (byte)((this.XapData.WL & 0x000000FF) >> 0);
                _color.A = 255;
            }
            else if (valueXapData >= this.XapData.WLVal && valueXapData < this.XapData.WHVal)
            {
                _color.R = (byte)((this.XapData.N & 0x00FF0000) >> 16);
                _color.G = (byte)((this.XapData.N & 0x0000FF00) >> 8);
                _color.B = (byte)((this.XapData.N & 0x000000FF) >> 0);
                _color.A = 255;
            }
            else if (valueXapData >= this.XapData.WHVal && valueXapData < this.XapData.ALHVal)
            {
                _color.R = (byte)((this.XapData.WH & 0x00FF0000) >> 16);
                _color.G = (byte)((this.XapData.WH & 0x0000FF00) >> 8);
                _color.B = (byte)((this.XapData.WH & 0x000000FF) >> 0);
                _color.A = 255;
            }
            else
            {
                _color.R = (byte)((this.XapData.AH & 0x00FF0000) >> 16);
                _color.G = (byte)((this.XapData.AH & 0x0000FF00) >> 8);
                _color.B = (byte)((this.XapData.AH & 0x000000FF) >> 0);
                _color.A = 255;
            }

            // The value label shows the band colour as its text and border. The name label is
            // filled with it and has black text on top.
            this.lblText.Foreground = new System.Windows.Media.SolidColorBrush(_color);
            this.lblDataName.Background = new System.Windows.Media.SolidColorBrush(_color);
            this.lblDataName.BorderBrush = new System.Windows.Media.SolidColorBrush(_color);
            this.lblDataName.Foreground = System.Windows.Media.Brushes.Black;
            this.lblText.BorderBrush = new System.Windows.Media.SolidColorBrush(_color);
        }

        /// <summary>
        /// Switches the font to table entry valueParam and clamps the size index to the sizes
        /// that font has.
        /// </summary>
        internal void SetFont(int valueParam)
        {
            // If the table is null, or the font's size list is null or empty, nothing changes
            // here, but UpdateDisplay still runs at the end.
            if (this.ScreenView._doc.tableFonts != null)
            {
                if (this.ScreenView._doc.tableFonts[valueParam].pSizes != null)
                {
                    if (this.ScreenView._doc.tableFonts[valueParam].pSizes.GetLength(0) > 0)
                    {
                        // With the application pack URI as the base, WPF looks up the family name
                        // among the application's resources.
                        this.lblText.FontFamily = new FontFamily(new System.Uri("pack://application:,,,/"), this.ScreenView._doc.tableFonts[valueParam].sName);
                        if (this.lblDataName != null)
                        {
                            this.lblDataName.FontFamily = this.lblText.FontFamily;
                        }
                        // With iFontSizeType at 3 and a font that offers two sizes, the loop stops
                        // at 1, the last valid index.
                        while (this.iFontSizeType >= this.ScreenView._doc.tableFonts[valueParam].pSizes.GetLength(0))
                        {
                            this.iFontSizeType--;
                        }
                        this.lblText.FontSize = this.ScreenView._doc.tableFonts[valueParam].pSizes[this.iFontSizeType].iHeight;
                        if (this.lblDataName != null)
                        {
                            this.lblDataName.FontSize = this.lblText.FontSize;
                        }
                        // The family index is stored only once the font has been applied. SetSize
                        // then refreshes the layout for the new size.
                        this.iFontFamily = valueParam;
                        this.SetSize();
                    }
                }
            }
            this.UpdateDisplay();
        }
    }
}
