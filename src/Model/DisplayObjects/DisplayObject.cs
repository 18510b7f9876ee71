/*
 * Base for the dashboard display objects: it holds the position, size, value range, thresholds and
 * colors that subclasses draw with. The constructor binds the item to an entry of the document's
 * data table, copies that entry's range, thresholds and current value, and gives a zero-sized item
 * a default size. UpdateColors turns the current value into a threshold color and the item's BG
 * into a background color. SetColor stores user-chosen colors in packed form, and SetTriggers
 * stores new thresholds. SetColor packs only the background and first color for GalvozaLabel
 * items, and SetTriggers leaves labels untouched.
 */
using DashEditor.Model.Graphics;
using DashEditor.Views;
using System;
using System.Linq;
using System.Windows.Media;

namespace DashEditor.Model.DisplayObjects
{
    public class DisplayObject
    {
        #region private fields

        private ScreenView _screenView;

        private int _posX;
        private int _posY;
        private int _width;
        private int _height;
        /// <summary>
        /// Range and thresholds are copied from XapData in the constructor; valueS1 to valueS4
        /// mirror ALVal, WLVal, WHVal and ALHVal, and in this class only SetTriggers changes them
        /// afterwards.
        /// </summary>
        public double valueMax;
        public double valueMin;
        public double valueS1;
        public double valueS2;
        public double valueS3;
        public double valueS4;
        private double _valueXapData;
        /// <summary>
        /// UpdateColors writes the threshold color into _color and the background color into
        /// _colorBG.
        /// </summary>
        public System.Windows.Media.Color _color;
        public System.Windows.Media.Color _colorBG;
        /// <summary>
        /// couleurFond and couleurS0 to couleurS4 hold the 0xAARRGGBB values packed by SetColor.
        /// </summary>
        public long  couleurFond;
        public bool  bOlCouleurFond;

        public long  couleurS0;
        public bool  bOlCouleurS0;

        public long  couleurS1;
        public bool  bOlCouleurS1;


        public long  couleurS2;
        public bool bOlCouleurS2;

        public long  couleurS3;
        public bool  bOlCouleurS3;

        public long  couleurS4;
        public bool bOlCouleurS4;

        #endregion private fields



        #region properties

        public IGalvozaGraphicObject XapParent { get; set; }

        /// <summary>
        /// XapData is the data entry whose value and thresholds drive the colors; the constructor
        /// chooses it.
        /// </summary>
        public GalvozaDataVals XapData { get; set; }

        public ScreenView ScreenView
        {
            get { return _screenView; }
            set { _screenView = value; }
        }

        public int PosX
        {
            get { return _posX;  }
            set
            {
                _posX = value;
            }
        }

        public int PosY
        {
            get { return _posY; }
            set
            {
                _posY = value;
            }
        }

        public int Width
        {
            get { return _width;  }
            set 
            {
                _width = value;
              
            }
        }

        public int Height
        {
            get { return _height; }
            set 
            {
                _height = value;
         
            }
        }

        public double valueXapData
        {
            get { return _valueXapData; }
            set
            {
                _valueXapData = value;

            }
        }


        #endregion properties



        #region Constructor


        public DisplayObject(ScreenView _screenParam, IGalvozaGraphicObject obj)
        {
            XapParent = obj;

            this._screenView = _screenParam;

            PosX = obj.PosX;
            PosY = obj.PosY;

            // The item is bound to the data entry named by XapParent.Data. An unknown or null name
            // falls back to the first entry, and that name is written back to the item. With no
            // entries at all, an empty GalvozaDataVals is used, and the name is left unchanged.
            if (XapParent.Data != null && ScreenView._doc.Config.ListeDataTable.ListeDataTable.Any(x => x.Name == XapParent.Data))
            {
                XapData = (from x in ScreenView._doc.Config.ListeDataTable.ListeDataTable where x.Name == XapParent.Data select x).First();
            }
            else
            {
                if (ScreenView._doc.Config.ListeDataTable.ListeDataTable.Count > 0)
                {
                    XapData = (from x in ScreenView._doc.Config.ListeDataTable.ListeDataTable select x).First();
                    XapParent.Data = XapData.Name;

                }
                else
                {
                    XapData = new GalvozaDataVals();
                }

            }

            if (XapData != null)
            {
                this.valueMin = XapData.Min;
                this.valueMax = XapData.Max;
                this.valueS1 = XapData.ALVal;
                this.valueS2 = XapData.WLVal;
                this.valueS3 = XapData.WHVal;
                this.valueS4 = XapData.ALHVal;
                this.valueXapData = XapData.Value;

            }


            // Only a zero size is replaced, and the default is written back to the source item
            // before being copied, so a negative size passes through unchanged.
            if (obj.Width == 0)
                obj.Width = 100;
            if (obj.Height == 0)
                obj.Height = 50;

            Width = obj.Width;
            Height = obj.Height;
        }

     

        /// <summary>
        /// This constructor leaves XapParent and XapData null, and UpdateColors and SetTriggers
        /// dereference them.
        /// </summary>
        public DisplayObject() { }

        #endregion constructors



        #region public methods

        /// <summary>
        /// Update Display of graphic item
        /// </summary>
        public virtual void UpdateDisplay()
        {

            // base abstract class, should not be called 

        }


        /// <summary>
        /// Returns true without doing any work; subclasses can override it.
        /// </summary>
        public virtual bool SetSize()
        {


            return true;
        }

       
        /// <summary>
        /// Update colors only
        /// </summary>
        public virtual void UpdateColors()
        {

       
            #region la couleur est calculée suivant les seuils
            // Uses the same banding as the needle's ApplyColors: the first threshold test that
            // holds picks AL, WL, N, WH or AH, and a value at or above ALHVal, or NaN, takes AH.
            // It reads XapData's thresholds rather than valueS1 to valueS4, so SetTriggers does
            // not change the result.
            if (valueXapData < XapData.ALVal)
            {
                //On est en basse alaram
                _color.R = (byte)((XapData.AL & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.AL & 0x00FF00) >> 8);
                _color.B = (byte)(XapData.AL & 0x0000FF);
                _color.A = 255;
            }
            else if (valueXapData >= XapData.ALVal && valueXapData < XapData.WLVal)
            {
                //On est en basse warning
                _color.R = (byte)((XapData.WL & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.WL & 0x00FF00) >> 8);
                _color.B = (byte)(XapData.WL & 0x0000FF);
                _color.A = 255;
            }
            else if (valueXapData >= XapData.WLVal && valueXapData < XapData.WHVal)
            {
                //On est en normal
                _color.R = (byte)((XapData.N & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.N & 0x00FF00) >> 8);
                _color.B = (byte)((XapData.N & 0x0000FF));
                _color.A = 255;
            }
            else if (valueXapData >= XapData.WHVal && valueXapData < XapData.ALHVal)
            {
                //On est en haut warning
                _color.R = (byte)((XapData.WH & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.WH & 0x00FF00) >> 8);
                _color.B = (byte)((XapData.WH & 0x0000FF));
                _color.A = 255;
            }
            else
            {
                //On est en haut alarm
                _color.R = (byte)((XapData.AH & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.AH & 0x00FF00) >> 8);
                _color.B = (byte)((XapData.AH & 0x0000FF));
                _color.A = 255;
            }

            // The background keeps the alpha stored in the top byte of BG, so 0x00FFFFFF gives a
            // fully transparent white.
            _colorBG.R = (byte)((this.XapParent.BG & 0x00FF0000) >> 16);
            _colorBG.G = (byte)((this.XapParent.BG & 0x0000FF00) >> 8);
            _colorBG.B = (byte)(this.XapParent.BG & 0x000000FF);
            _colorBG.A = (byte)((this.XapParent.BG & 0xFF000000) >> 24);


            #endregion

        }


        /// <summary>
        /// Packs each color as 0xAARRGGBB with alpha forced to FF, dropping the incoming alpha; R
        /// 255, G 128, B 0 becomes 0xFFFF8000. The obj argument, not XapParent, decides whether the
        /// item counts as a label.
        /// </summary>
        public void SetColor(System.Windows.Media.Color colorBkg, System.Windows.Media.Color colorS0, System.Windows.Media.Color colorS1, System.Windows.Media.Color colorS2, System.Windows.Media.Color colorS3, System.Windows.Media.Color colorS4, IGalvozaGraphicObject obj)
        {

			UInt32 uBkg = 0x00000000;
            UInt32 uS0 = 0x00000000; 
            UInt32 uS1 = 0x00000000;
            UInt32 uS2 = 0x00000000;
            UInt32 uS3 = 0x00000000;
            UInt32 uS4 = 0x00000000;
					

			uBkg = 0xFF000000;
            uBkg |= ((UInt32)(colorBkg.R) << 16) & 0x00FF0000;
            uBkg |= ((UInt32)(colorBkg.G) <<  8) & 0x0000FF00;
            uBkg |= ((UInt32)(colorBkg.B) <<  0) & 0x000000FF;

            uS0 = 0xFF000000;
			uS0 |= ((UInt32)(colorS0.R) << 16) & 0x00FF0000;
			uS0 |= ((UInt32)(colorS0.G) <<  8) & 0x0000FF00;
			uS0 |= ((UInt32)(colorS0.B) <<  0) & 0x000000FF;


            // For a GalvozaLabel the four threshold colors stay 0.
            if (!(obj.GetType() == typeof(GalvozaLabel)))
            {

                uS1 = 0xFF000000;
                uS1 |= ((UInt32)(colorS1.R) << 16) & 0x00FF0000;
                uS1 |= ((UInt32)(colorS1.G) << 8) & 0x0000FF00;
                uS1 |= ((UInt32)(colorS1.B) << 0) & 0x000000FF;

                uS2 = 0xFF000000;
                uS2 |= ((UInt32)(colorS2.R) << 16) & 0x00FF0000;
                uS2 |= ((UInt32)(colorS2.G) << 8) & 0x0000FF00;
                uS2 |= ((UInt32)(colorS2.B) << 0) & 0x000000FF;

                uS3 = 0xFF000000;
                uS3 |= ((UInt32)(colorS3.R) << 16) & 0x00FF0000;
                uS3 |= ((UInt32)(colorS3.G) << 8) & 0x0000FF00;
                uS3 |= ((UInt32)(colorS3.B) << 0) & 0x000000FF;

                uS4 = 0xFF000000;
                uS4 |= ((UInt32)(colorS4.R) << 16) & 0x00FF0000;
                uS4 |= ((UInt32)(colorS4.G) << 8) & 0x0000FF00;
                uS4 |= ((UInt32)(colorS4.B) << 0) & 0x000000FF;


            }


            // All six values are stored together whenever any of them differs; the bOlCouleur
            // flags are not touched.
            if (couleurFond != uBkg || couleurS0 != uS0 || couleurS1 != uS1 || couleurS2 != uS2 || couleurS3 != uS3 || couleurS4 != uS4)
            {
				couleurFond = uBkg;
				couleurS0 = uS0;
				couleurS1 = uS1;
				couleurS2 = uS2;
				couleurS3 = uS3;
				couleurS4 = uS4;

            }
 
        }


        /// <summary>
        /// Accepts new thresholds only when all four strings parse and are strictly ascending, LL
        /// &lt; L &lt; H &lt; HH; otherwise the old values stay. For example 10, 20, 80, 90 is
        /// accepted, while 10, 20, 20, 90 is ignored because L is not below H.
        /// </summary>
        public void SetTriggers(string LLTrigger, string LTrigger, string HTrigger, string HHTrigger)
        {

            if (!(XapParent.GetType() == typeof(GalvozaLabel)))
            {
                // The strings are parsed with the current culture, the one the callers' ToString()
                // wrote them in.

                double ll, l, h, hh;


                // Parsing stops at the first failure and runs in the order L, H, LL, HH.
                if (double.TryParse(LTrigger, out l) && double.TryParse(HTrigger, out h) && double.TryParse(LLTrigger, out ll) && double.TryParse(HHTrigger, out hh))
                {

                    if (l < h && ll < l && hh > h)
                    {
                        // Only these copies change; XapData keeps its own thresholds.
                        valueS1 = ll;
                        valueS2 = l;
                        valueS3 = h;
                        valueS4 = hh;
                    }

                }


            }


        }

        #endregion  public methods
    }
}
