/*
 * Shows a text label as a WPF Label whose font and size come from the document's font table. The
 * constructor builds the Label from the GalvozaLabel parent. SetSize derives the box from font
 * metrics and the text length and checks it against the canvas; on success it copies the size to
 * the parent, notifies OnLabelSizeChanged and redraws. UpdateDisplay refreshes the font size and
 * colors from the parent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DashEditor.Views;
using DashEditor.Model.Graphics;

namespace DashEditor.Model.DisplayObjects
{
    public class DisplayLabel : DisplayTextObject
    {
        #region Events
        public event OnLabelSizeChangedDelegate OnLabelSizeChanged = delegate (float a, float b) { };
        #endregion

        public DisplayLabel(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {
            lblText = new Label();
            lblText.Content = (this.XapParent as GalvozaLabel).Text;
            // The family is looked up by name, relative to the application's pack URI base, in the
            // font entry chosen by the document's current font configuration.
            lblText.FontFamily = new FontFamily(new Uri("pack://application:,,,/"), ScreenView._doc.tableFonts[ScreenView._doc.CurrentConfigFontFamily].sName);
            lblText.FontWeight = FontWeights.Thin;
            lblText.FontSize = ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iHeight;
            // Zero padding and margin keep the Label's box equal to the table's character metrics.
            lblText.Padding = new Thickness(0.0f);
            lblText.Margin = new Thickness(0.0f);
            SetColor(Colors.Black, Colors.White, Colors.Yellow, Colors.Orange, Colors.OrangeRed, Colors.Red, obj);
            bOlCouleurFond = bOlCouleurS0 = true;
        }

        /// <summary>
        /// Met a jour la taille du composant.
        /// </summary>
        public override bool SetSize()
        {
            // FontSizes is 1-based. The size entry gives the height, and the width is the
            // per-character width times the character count, so an iWidth of 8 with the text SPEED
            // gives 40.
            h = ScreenView._doc.tableFonts[ScreenView._doc.CurrentConfigFontFamily].pSizes[((GalvozaLabel)XapParent).FontSizes - 1].iHeight;// hauteur;
            w = ScreenView._doc.tableFonts[ScreenView._doc.CurrentConfigFontFamily].pSizes[((GalvozaLabel)XapParent).FontSizes - 1].iWidth * lblText.Content.ToString().Length;// largeur;

            // The size is applied only if the whole box stays within the canvas. Otherwise a
            // localized message is shown and nothing changes.
            if (PosX >= 0 && ((PosX + w) <= ScreenView.ObjectsCanvas.Width) && PosY >= 0 && ((PosY + h) <= ScreenView.ObjectsCanvas.Height))
            {
                Width = w;
                Height = h;
                // XapParent stores sizes as ushort, so fractional values are truncated.
                XapParent.Width = (ushort)w;
                XapParent.Height = (ushort)h;
                OnLabelSizeChanged(w, h);//update the parent STATIC CLASS object.
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["ComponentSizeErrorText"].ToString());
                return false;
            }

            UpdateDisplay();
            return true;
        }


        #region Display methods - UpdateDisplay()
        public override void UpdateDisplay()
        {
            base.UpdateDisplay();

            lblText.FontSize = ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iHeight;

            // The background keeps the alpha from BG's top byte, while the foreground is always
            // opaque. Color is a value type, so reusing _color does not change the background
            // brush.
            _color.R = (byte)((XapParent.BG & 0xFF0000) >> 16);
            _color.G = (byte)((XapParent.BG & 0xFF00) >> 8);
            _color.B = (byte)((XapParent.BG) & 0xFF);
            _color.A = (byte)((XapParent.BG & 0xFF000000) >> 24);
            lblText.Background = new SolidColorBrush(_color);
            _color.R = (byte)((XapParent.FG & 0xFF0000) >> 16);
            _color.G = (byte)((XapParent.FG & 0xFF00) >> 8);
            _color.B = (byte)((XapParent.FG) & 0xFF);
            _color.A = 0xFF;
            lblText.Foreground = new SolidColorBrush(_color);

        }
        #endregion
    }
}
