/*
 * Shows a data value as text on the screen, optionally beside an eight-character name label, and
 * sizes it from a fixed-size font table. SetFormat checks a requested layout of integer and
 * decimal digits against the canvas width and, when it fits, stores the digit counts and a new
 * Width; it acts only while some object is selected. DigitFormatNumberWithDataConfiguration
 * renders the text from the XapData configuration in one of the seven formats handled here, and
 * SetSize then grows the font index and recomputes the pixel size. MajIntPart and MajFloatPart
 * chain those two; UpdateDisplay applies the font and colours.
 */
using DashEditor.Model.Graphics;
using DashEditor.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DashEditor.Model.DisplayObjects
{
    class DisplayDigit : DisplayTextObject
    {
        /// <summary>
        /// Both events hide base members of the same names; the empty handlers let SetSize raise
        /// OnLabelSizeChanged with no subscribers, and handlers attached through a base-typed
        /// reference do not receive these.
        /// </summary>
        new public event OnLabelWidthChangedDelegate OnLabelWidthChanged = (float a) => { };
        new public event OnLabelSizeChangedDelegate OnLabelSizeChanged = (float a, float b) => { };

        /// <summary>
        /// Counts accepted by the last successful SetFormat; non-NUMBER formats store their fixed
        /// text length here with 0 after the dot.
        /// </summary>
        public int valueNbDigitsBeforeDot;
        public int valueNbDigitsAfterDot;

        public bool signe;
        /// <summary>
        /// When true, SetSize shows lblDataName beside the value and adds its width and a 2-pixel
        /// border to the size.
        /// </summary>
        public bool bDisplayLabel;

        public DigitsType iDigitsType;
        public DigitsFormatType iDigitsTypeFormat;

        public DisplayDigit(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {
            //initialise the graphic component Digit
            lblText = new Label();
            lblDataName = new Label();
            bDisplayLabel = (obj as GalvozaDigit).DisplayLabel;
            //Label Value
            lblText.Content = (obj as GalvozaDigit).Value;
            lblText.IsEnabled = false;
            lblText.Name = "Display";
            lblText.Content = valueXapData;
            // The family is loaded by its table name from the application's packed resources; the
            // size starts at the first size of the first table, and UpdateDisplay replaces both.
            lblText.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), ScreenView._doc.tableFonts[iFontFamily].sName);
            lblText.FontSize = ScreenView._doc.tableFonts[0].pSizes[0].iHeight;
            lblText.Padding = new Thickness(0, 0, 0, 0);
            lblText.Margin = new Thickness(0, 0, 0, 0);
            lblText.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;

            //Label Name
            lblDataName.Content = (XapData.Name + "        ").Substring(0, 8);
            // The name above is padded with eight spaces and cut to eight characters: "RPM" gets
            // five trailing spaces, a longer name keeps its first eight, and a null name gives
            // eight spaces.
            lblDataName.IsEnabled = false;
            lblDataName.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), ScreenView._doc.tableFonts[iFontFamily].sName);
            lblDataName.FontSize = ScreenView._doc.tableFonts[0].pSizes[0].iHeight;
            lblDataName.Padding = new Thickness(0, 0, 0, 0);
            lblDataName.Margin = new Thickness(0, 0, 0, 0);
            lblDataName.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            //Digit Format
            string _digitFormat = (obj as GalvozaDigit).DigitFormat;
            // A null DigitFormat throws here; a string matching none of the seven keeps the enum's
            // default value.
            if (_digitFormat.Equals("NUMBER"))
            {
                iDigitsTypeFormat = DigitsFormatType.NUMBER;
            }
            if (_digitFormat.Equals("HH:MM:SS"))
            {
                iDigitsTypeFormat = DigitsFormatType.HHMMSS;
            }
            if (_digitFormat.Equals("MM:SS.s"))
            {
                iDigitsTypeFormat = DigitsFormatType.MMSSs;
            }
            if (_digitFormat.Equals("M:SS.ss"))
            {
                iDigitsTypeFormat = DigitsFormatType.MSSss;
            }
            if (_digitFormat.Equals("ASCII"))
            {
                iDigitsTypeFormat = DigitsFormatType.ASCII;
            }
            if (_digitFormat.Equals("CHARACTER"))
            {
                iDigitsTypeFormat = DigitsFormatType.CHARACTER;
            }
            if (_digitFormat.Equals("ENUMERATION"))
            {
                iDigitsTypeFormat = DigitsFormatType.ENUMERATION;
            }


            // SetFormat returns at once while no object is selected on the screen, so in that
            // state this call changes nothing.
            SetDisplayFormat();
            SetTriggers(XapData.ALVal.ToString(), XapData.WLVal.ToString(), XapData.WHVal.ToString(), XapData.ALHVal.ToString());
            SetColor(Colors.Black, Colors.White, Colors.Yellow, Colors.Orange, Colors.OrangeRed, Colors.Red, obj);
            // Update asap after creation from document
            MajIntPart();
            // MajIntPart and MajFloatPart make the same two calls, so the text is formatted and
            // sized twice here.
            MajFloatPart();
        }

        /// <summary>
        /// A layout that fails the checks leaves every stored field as it was, but UpdateDisplay
        /// still runs for a GalvozaDigit or GalvozaLabel parent.
        /// </summary>
        public void SetFormat(int iNbDigitsBefore, int iNbDigitsAfter, bool bSign, bool displayLabel = false, DigitsType type = DigitsType.ACTUAL, DigitsFormatType fType = DigitsFormatType.NUMBER)
        {
            if (ScreenView.SelectedObjects.Count == 0)
            {
                return;
            }

            // Exact type comparison, so subclasses of either type are ignored.
            if ((XapParent.GetType() == typeof(GalvozaDigit)) || (XapParent.GetType() == typeof(GalvozaLabel)))
            {
                if (iNbDigitsBefore == 0)
                {
                    iNbDigitsBefore = 1;
                }
                string sValue = "";
                string sSign = "";
                int iCharWidth = 0;

                // Eight character widths are reserved for lblDataName, matching the
                // eight-character name built in the constructor.
                if (displayLabel)
                {
                    iCharWidth = 8; //the label of XapData is max width
                }

                // Turning a decimal comma into a dot keeps the later search for "." working
                // whatever the current culture writes.
                sValue = (Math.Abs(valueXapData)).ToString().Replace(",", ".");

                // Time formats force their full text length: "HH:MM:SS" is 8 characters, "MM:SS.s"
                // and "M:SS.ss" are 7, ASCII is 1; NUMBER, CHARACTER and ENUMERATION are capped at
                // 5 integer digits.
                if (fType == DigitsFormatType.ASCII)
                {
                    iNbDigitsBefore = 1;
                    iNbDigitsAfter = 0;
                }
                else
                if (fType == DigitsFormatType.HHMMSS)
                {
                    iNbDigitsBefore = 8;
                    iNbDigitsAfter = 0;
                }
                else if ((fType == DigitsFormatType.MMSSs) || (fType == DigitsFormatType.MSSss))
                {
                    iNbDigitsBefore = 7;
                    iNbDigitsAfter = 0;
                }
                else if (iNbDigitsBefore > 5) //maximum is 5 in real configuration
                {
                    iNbDigitsBefore = 5;
                }



                if (fType == DigitsFormatType.NUMBER)
                {
                    // With bSign a positive value gets a space where a negative one gets "-", so
                    // both take the same width.
                    if (bSign)
                    {
                        if (valueXapData < 0)
                        {
                            sSign = "-"; // negative values need "-" sign before. Positive values get " " so that the global display is centered
                        }
                        else
                        {
                            sSign = " "; // add a space to align the two digits bfore and after the dot
                        }
                    }

                    if (lblText.Content != null)
                    {
                        // After the cap above iNbDigitsBefore is always below 6, so only more than
                        // three decimals rejects the layout.
                        if ((iNbDigitsBefore < 6) && (iNbDigitsAfter < 4))
                        {
                            // sValue becomes the integer digits of the absolute value; with no dot
                            // iIndex stays -1 and the whole string is kept.
                            int iIndex = (Math.Abs(valueXapData)).ToString().Replace(",", ".").IndexOf(".");
                            if (iIndex > -1)
                                sValue = (Math.Abs(valueXapData)).ToString().Replace(",", ".").Substring(0, iIndex);

                            if (sValue.Length > iNbDigitsBefore)
                            {
                                // Too many integer digits are replaced by nines: for 3 digits,
                                // 99999999.0 is divided by 10 five times to 999.99999, its text is
                                // cut at the separator, and "999" remains.
                                double iValMax = 99999999.0;

                                for (int i = 0; i < (8 - (iNbDigitsBefore + 0)); i++)
                                {
                                    iValMax /= 10;
                                }

                                string s = iValMax.ToString();
                                // Converting dots to commas lets the search below find the
                                // separator whichever one the culture used.
                                s = s.Replace(".", ",");

                                iIndex = s.IndexOf(",");
                                if (iIndex > -1)
                                    sValue = s.Substring(0, iIndex);

                                if (bSign)
                                {
                                    if (iValMax < 0)
                                    {
                                        sSign = "-";
                                    }
                                    else
                                    {
                                        sSign = " ";
                                    }
                                }
                            }
                            // Padding goes between sign and digits, so -5.25 with 3 integer
                            // digits, 2 decimals and bSign becomes "-  5.25".
                            if (sValue.Length <= iNbDigitsBefore)
                            {
                                for (int i = 0; i < (iNbDigitsBefore - sValue.Length); i++)
                                {
                                    sSign += " ";
                                }
                                sValue = sSign + sValue;
                                if (iNbDigitsAfter > 0)
                                {
                                    sValue += ".";
                                    // Decimals are copied one by one from after the dot and absent
                                    // ones become "0": 5.2 with two decimals gives 5.20, and 5.259
                                    // gives 5.25, truncated rather than rounded.
                                    for (int i = 0; i < iNbDigitsAfter; i++)
                                    {
                                        if (((i + iIndex + 1) < (Math.Abs(valueXapData)).ToString().Replace(",", ".").Length) && (iIndex > -1))
                                        {
                                            sValue += (Math.Abs(valueXapData)).ToString().Replace(",", ".").Substring((iIndex + i + 1), 1);
                                        }
                                        else
                                        {
                                            sValue += "0";
                                        }
                                    }
                                }

                                // The layout is accepted only if label and value fit between PosX
                                // and the canvas edge: glyph width 10, no label, 7 characters and
                                // PosX 200 end at 270.
                                if (((iCharWidth * ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth) + (sValue.Length * ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth) + PosX) <= ScreenView.ObjectsCanvas.Width)
                                {
                                    valueNbDigitsBeforeDot = iNbDigitsBefore;
                                    valueNbDigitsAfterDot = iNbDigitsAfter;
                                    // With a label the value text is left as it was rather than
                                    // replaced by sValue.
                                    if (iCharWidth > 0)
                                    {
                                        bDisplayLabel = true;
                                    }
                                    else
                                    {
                                        lblText.Content = sValue;
                                        bDisplayLabel = false;
                                    }
                                    // The extra glyph follows XapData.Sign, not bSign: 7
                                    // characters of width 10 with XapData.Sign and no label give a
                                    // Width of 80.
                                    if (XapData.Sign)
                                    {
                                        Width = ((sValue.Length + 1) * ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth) + (ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth * iCharWidth);
                                    }
                                    else
                                    {
                                        Width = (sValue.Length * ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth) + (ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth * iCharWidth);
                                    }
                                    signe = bSign;
                                    iDigitsType = type;
                                    iDigitsTypeFormat = fType;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no content yet the counts are stored without any width or fit
                        // check.
                        if ((iNbDigitsBefore < 6) && (iNbDigitsAfter < 4))
                        {
                            valueNbDigitsBeforeDot = iNbDigitsBefore;
                            valueNbDigitsAfterDot = iNbDigitsAfter;
                            signe = bSign;
                            iDigitsType = type;
                            iDigitsTypeFormat = fType;

                            if (iCharWidth > 0)
                            {
                                bDisplayLabel = true;
                            }
                        }
                    }
                }
                else
                {
                    // Non-NUMBER formats check the fixed length in iNbDigitsBefore rather than the
                    // length of the text.
                    if (((iCharWidth * ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth) + (iNbDigitsBefore * ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth) + PosX) <= ScreenView.ObjectsCanvas.Width)
                    {
                        if (fType == DigitsFormatType.HHMMSS)
                        {
                            // The value counts seconds: 3725 gives 1 hour, 62 minutes mod 60 = 2
                            // and 5 seconds, shown "01:02:05"; hours wrap at 100.
                            sValue = String.Format("{0:00}:{1:00}:{2:00}",
                                    (uint)((valueXapData / 3600) % 100),
                                    (uint)((valueXapData / 60) % 60),
                                    (uint)(valueXapData % 60));
                        }
                        else if (fType == DigitsFormatType.MMSSs)
                        {
                            // Here the value counts tenths: 754 gives 1 minute, 75 mod 60 = 15
                            // seconds and 4 tenths, shown "01:15.4"; minutes wrap at 100.
                            sValue = String.Format("{0:00}:{1:00}.{2:0}",
                                    (uint)((valueXapData / 600) % 100),
                                    (uint)((valueXapData / 10) % 60),
                                    (uint)((valueXapData) % 10));
                        }
                        else if (fType == DigitsFormatType.MSSss) //M:SS.ss
                        {
                            // Hundredths with a single minute digit: 754 gives "0:07.54", and
                            // minutes wrap at 10.
                            sValue = String.Format("{0:0}:{1:00}.{2:00}",
                                    (uint)((valueXapData / 6000) % 10),
                                    (uint)((valueXapData / 100) % 60),
                                    (uint)((valueXapData) % 100));
                        }
                        else if (fType == DigitsFormatType.ASCII)
                        {
                            // Only printable ASCII is shown: the value is taken mod 128, so 65 and
                            // 193 both give "A", and codes below 32 or equal to 127 become a
                            // space.
                            if (((ushort)((valueXapData) % 128)) >= 127 || ((ushort)((valueXapData) % 128)) < 32)
                            {
                                sValue = " ";
                            }
                            else
                                sValue = new string((char)((ushort)((valueXapData) % 128)), 1);
                        }

                        // CHARACTER and ENUMERATION match none of the branches above, so their
                        // sValue is still the plain absolute value set earlier.
                        if (iCharWidth > 0)
                        {
                            bDisplayLabel = true;
                        }
                        else
                        {
                            lblText.Content = sValue;
                            bDisplayLabel = false;
                        }
                        if (XapData.Sign)
                        {
                            Width = ((sValue.Length + 1) * ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth) + (ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth * iCharWidth);
                        }
                        else
                        {
                            Width = (sValue.Length * ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth) + (ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth * iCharWidth);
                        }
                        // These formats always store no sign and no decimals.
                        signe = false;
                        iDigitsType = type;
                        iDigitsTypeFormat = fType;
                        valueNbDigitsBeforeDot = iNbDigitsBefore;
                        valueNbDigitsAfterDot = 0;
                    }
                }
                UpdateDisplay();
            }
        }

        //update the float part of the digit
        public void MajFloatPart()
        {
            // Same two calls as MajIntPart: the label text is rebuilt from XapData, then the font
            // and pixel size are recomputed from that text.
            DigitFormatNumberWithDataConfiguration();
            SetSize();

        }

        //update the integer part of the digit
        public void MajIntPart()
        {
            DigitFormatNumberWithDataConfiguration();
            SetSize();
        }

        /// <summary>
        /// Fills lblText.Content from valueXapData according to the current format. Every exception is
        /// swallowed, so a bad configuration leaves the previous text in place.
        /// </summary>
        public void DigitFormatNumberWithDataConfiguration()
        {
            // Without XapData.Sign the absolute value is used, so -4 displays as 4.
            double digitValue = 0;//receive the value of the digit from a can message
            if (XapData.Sign)
                digitValue = valueXapData; // getting value from XAP
            else
                digitValue = Math.Abs(valueXapData);
            string buffer = "";

            try
            {
                if (iDigitsTypeFormat == DigitsFormatType.NUMBER)
                {
                    // For OpenCanSize 0x04 to 0x0B the value is shown as one character repeated
                    // OpenCanSize minus 3 times, 1 to 8: size 0x06 with value 66 gives "BBB".
                    if ((XapData.OpenCanSize >= 0x04) && (XapData.OpenCanSize <= 0x0B)) //this is an ASCII character
                    {
                        int iNbOctets = 0;
                        string caracter = "";
                        if (XapData.OpenCanSize == 0x04) iNbOctets = 1;
                        if (XapData.OpenCanSize == 0x05) iNbOctets = 2;
                        if (XapData.OpenCanSize == 0x06) iNbOctets = 3;
                        if (XapData.OpenCanSize == 0x07) iNbOctets = 4;
                        if (XapData.OpenCanSize == 0x08) iNbOctets = 5;
                        if (XapData.OpenCanSize == 0x09) iNbOctets = 6;
                        if (XapData.OpenCanSize == 0x0A) iNbOctets = 7;
                        if (XapData.OpenCanSize == 0x0B) iNbOctets = 8;
                        if (((ushort)((valueXapData) % 128)) >= 127 || ((ushort)((valueXapData) % 128)) < 32)
                        {
                            buffer = " ";
                        }
                        else
                            buffer = new string((char)((ushort)((valueXapData) % 128)), 1);

                        for (int j = 0; j < iNbOctets; j++)
                        {
                            caracter += buffer;
                        }
                        lblText.Content = caracter;
                    }
                    else
                    {
                        // Rounded to FloatPart first, so 2.999 to two places carries into the
                        // integer part and shows 3.00.
                        digitValue = Math.Round(digitValue, XapData.FloatPart);
                        // The cast truncates toward zero, so -3.4 yields -3.
                        int integer_part = (int)digitValue;

                        // More integer digits than IntPart show as all nines, as in SetFormat;
                        // IntPart 0 sets no limit.
                        string str_bentiers = "";
                        // A negative part may use one more character for its minus: with IntPart
                        // 2, -123 becomes "-99" while -12 stays.
                        if (integer_part >= 0)
                            str_bentiers = (XapData.IntPart > 0 && integer_part.ToString().Length > XapData.IntPart) ? new string('9', XapData.IntPart) : integer_part.ToString();
                        else
                            str_bentiers = (XapData.IntPart > 0 && integer_part.ToString().Length > (XapData.IntPart + 1)) ? "-" + new string('9', XapData.IntPart) : integer_part.ToString();
                        int bentiers = int.Parse(str_bentiers);
                        // The fraction keeps the value's sign, so -3.25 gives -0.25, which the
                        // negative branch below handles.
                        double Float_partie = Math.Round(digitValue - Math.Truncate(digitValue), XapData.FloatPart);
                        string str = "";

                        // Positive parts are right-aligned in IntPart columns: IntPart 3 and 5
                        // give "  5".
                        if (XapData.IntPart > 0)//min int size: the integer part digit must take space even if the value is only 0 (if the size is 1 minimum)
                        {
                            if (bentiers >= 0)
                            {
                                if (bentiers.ToString().Length < XapData.IntPart)//the label must be full: with blank at the left
                                {
                                    for (int i = 0; i < (XapData.IntPart - bentiers.ToString().Length); i++)
                                    {
                                        str += " ";
                                    }
                                    str += bentiers.ToString();
                                }
                                else
                                {
                                    str = bentiers.ToString();
                                }
                            }
                            else
                            {
                                int abient = Math.Abs(bentiers); //for negative values the label must leave space for the minus sign
                                // A negative part gets one column more for its minus: IntPart 3
                                // and -5 give "  -5".
                                if ((abient.ToString().Length - 1) < XapData.IntPart)
                                {
                                    for (int i = 0; i < (XapData.IntPart - (Math.Abs(bentiers)).ToString().Length); i++)
                                    {
                                        str += " ";
                                    }
                                    str += bentiers.ToString();
                                }
                                else
                                {
                                    str = bentiers.ToString();
                                }
                            }
                        }
                        else
                        {
                            str = bentiers.ToString();
                        }
                        // The leading space aligns positive values with negative ones that start
                        // with "-".
                        if (XapData.Sign)
                        {
                            if (bentiers >= 0)
                                str = " " + str;
                        }

                        if (XapData.FloatPart > 0)
                            str += ".";
                        // Skipping the "0." of the fraction's text leaves its digits, padded right
                        // with zeros: 0.5 with FloatPart 2 gives "50", so 3.5 shows "3.50"; the
                        // negative case skips "-0." instead.
                        if ((Float_partie > 0) & (Float_partie.ToString().Length >= 2)) //for positive number, left space of the dot. The "0" is not counted 
                            str += Float_partie.ToString().Substring(2).PadRight(XapData.FloatPart, '0');

                        if ((Float_partie < 0) & (Float_partie.ToString().Length >= 2)) //for negative number, left space of the dot is reduced by one. The "0." is not counted
                            str += Float_partie.ToString().Substring(3).PadRight(XapData.FloatPart, '0');

                        // A fraction that rounded to exactly 0 or 1 adds FloatPart zeros instead,
                        // so 4 with FloatPart 2 shows "4.00".
                        if (XapData.FloatPart > 0)
                        {
                            if (Float_partie == 0 || Float_partie == 1)
                            {
                                for (int i = 0; i < XapData.FloatPart; i++)
                                {
                                    str += "0";
                                }
                            }
                        }
                        // The result is left-padded to IntPart plus the decimals and the dot:
                        // IntPart 3 and FloatPart 2 turn "3.50" into "  3.50".
                        int compteur = 0;
                        if (XapData.FloatPart > 0)
                            compteur++;
                        compteur += XapData.FloatPart;

                        if (lblText != null)
                        {
                            lblText.Content = str.PadLeft(XapData.IntPart + compteur);
                        }
                        buffer = str.PadLeft(XapData.IntPart + compteur);
                    }
                }
                else
                {

                    // Outside NUMBER the text is rebuilt only if IntPart glyphs fit from PosX to
                    // the canvas width; otherwise the label keeps its previous text.
                    if (((XapData.IntPart * ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iWidth) + PosX) <= ScreenView.ObjectsCanvas.Width)
                    {
                        // Time formats use the absolute value; the prefix at the end of this block
                        // adds "-" only when XapData.Sign is set.
                        if (iDigitsTypeFormat == DigitsFormatType.HHMMSS)
                        {
                            buffer = String.Format("{0:00}:{1:00}:{2:00}",
                                    (uint)((Math.Abs(valueXapData) / 3600) % 100),
                                    (uint)((Math.Abs(valueXapData) / 60) % 60),
                                    (uint)(Math.Abs(valueXapData) % 60));
                        }
                        else if (iDigitsTypeFormat == DigitsFormatType.MMSSs)
                        {
                            buffer = String.Format("{0:00}:{1:00}.{2:0}",
                                    (uint)((Math.Abs(valueXapData) / 600) % 100),
                                    (uint)((Math.Abs(valueXapData) / 10) % 60),
                                    (uint)((Math.Abs(valueXapData)) % 10));
                        }
                        else if (iDigitsTypeFormat == DigitsFormatType.MSSss) //M:SS.ss
                        {
                            buffer = String.Format("{0:0}:{1:00}.{2:00}",
                                    (uint)((Math.Abs(valueXapData) / 6000) % 10),
                                    (uint)((Math.Abs(valueXapData) / 100) % 60),
                                    (uint)((Math.Abs(valueXapData)) % 100));
                        }
                        else if (iDigitsTypeFormat == DigitsFormatType.ASCII)
                        {
                            // ASCII here is a lookup in the gear list with the value as index;
                            // values at or past its count show the first entry, and any exception
                            // from the lookup leaves buffer empty, so the label shows no text.
                            try
                            {
                                int value = (int)valueXapData;
                                if (value < ScreenView._doc.Config.CanConfiguration.CanConfig.ListeGears.Count)
                                {
                                    buffer = ScreenView._doc.Config.CanConfiguration.CanConfig.ListeGears[value].Display.ToString();
                                }
                                else
                                {
                                    buffer = ScreenView._doc.Config.CanConfiguration.CanConfig.ListeGears[0].Display.ToString();
                                }
                            }
                            catch (Exception)
                            {

                            }

                            lblText.Content = buffer;
                            return;
                        }
                        else if (iDigitsTypeFormat == DigitsFormatType.CHARACTER)
                        {
                            // Same printable mod-128 rule as in SetFormat; like ASCII and
                            // ENUMERATION it returns before the sign prefix.
                            if (((ushort)((valueXapData) % 128)) >= 127 || ((ushort)((valueXapData) % 128)) < 32)
                            {
                                buffer = " ";
                            }
                            else
                                buffer = new string((char)((ushort)((valueXapData) % 128)), 1);

                            lblText.Content = buffer;
                            return;
                        }
                        else if (iDigitsTypeFormat == DigitsFormatType.ENUMERATION)
                        {
                            GalvozaEnumerationVals enumeration = ScreenView._doc.Config.ListeEnumerationTable.ListeEnumerationTable[XapData.EnumSrc - 1]; //data list starts at 1
                            List<string> listEnumString = new List<string>();
                            int iLen = 0;
                            string sBuf = "";
                            // Every public property whose name contains "Text" is collected in the
                            // order GetProperties returns them; a null or non-string value throws
                            // in Count() and the inner catch skips it. iLen keeps the longest text
                            // length.
                            System.Reflection.PropertyInfo[] infos = enumeration.GetType().GetProperties();
                            for (int i = 0; i < infos.Length; i++)
                            {
                                System.Reflection.PropertyInfo info = infos[i];

                                try
                                {
                                    if (info.Name.Contains("Text"))
                                    {
                                        if (iLen < ((info.GetValue(enumeration, null) as string).Count()))
                                        {
                                            iLen = ((info.GetValue(enumeration, null) as string).Count());
                                        }
                                        listEnumString.Add(info.GetValue(enumeration, null) as string);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }

                            // The value is clamped to 0..9 and the chosen text is right-aligned to
                            // the longest one; if fewer texts were collected than that index, the
                            // list access throws and the outer catch leaves the label unchanged.
                            int iValue = (int)valueXapData;

                            if (iValue > 9)
                            {
                                iValue = 9;
                            }
                            if (iValue < 0)
                            {
                                iValue = 0;
                            }

                            for (int i = 0; i < (iLen - listEnumString[iValue].ToString().Length); i++)
                            {
                                sBuf += " ";
                            }
                            sBuf += listEnumString[iValue];
                            lblText.Content = sBuf;
                            return;
                        }
                        // Only the three time formats reach this point; with XapData.Sign they get
                        // a space or "-" in front.
                        if (XapData.Sign)
                        {
                            if (digitValue >= 0)
                                buffer = " " + buffer;
                            else
                                buffer = "-" + buffer;
                        }
                        lblText.Content = buffer;

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Grows the font size step by step while the next size still fits the object height and
        /// the canvas. It then sets the width and height from the font size stored on the GalvozaDigit,
        /// and rejects positions that fall outside the canvas.
        /// </summary>
        public override bool SetSize()
        {
            // A stored index past the end of the size table is brought back to its last entry.
            while (iFontSizeType >= ScreenView._doc.tableFonts[iFontFamily].pSizes.GetLength(0))
            {
                iFontSizeType--;
            }

            // The index only grows; a size that no longer fits is never reduced here.
            while (iFontSizeType < (ScreenView._doc.tableFonts[iFontFamily].pSizes.GetLength(0) - 1) &&
                    (ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType + 1].iHeight <= Height))
            {
                // Each step must fit both the canvas height below PosY and the current text at the
                // larger glyph width right of PosX.
                if (((ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType + 1].iHeight + PosY) <= ScreenView.ObjectsCanvas.Height) && //can it be higher?
                    ((ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType + 1].iWidth * lblText.Content.ToString().Length + PosX) <= ScreenView.ObjectsCanvas.Width)) //can it be larger?
                {
                    iFontSizeType++;
                }
                else
                {
                    break;
                }
            }
            //if font is how it should, get the height and sum the label length
            h = ScreenView._doc.tableFonts[iFontFamily].pSizes[(XapParent as GalvozaDigit).FontSizes - 1].iHeight;
            // FontSizes counts from 1, so FontSizes 1 selects the first entry, independent of the
            // index grown above.
            w = ScreenView._doc.tableFonts[iFontFamily].pSizes[(XapParent as GalvozaDigit).FontSizes - 1].iWidth * lblText.Content.ToString().Length;

            if (bDisplayLabel)
            {
                lblDataName.Visibility = Visibility.Visible;
                w += ScreenView._doc.tableFonts[iFontFamily].pSizes[(XapParent as GalvozaDigit).FontSizes - 1].iWidth * lblDataName.Content.ToString().Length;
                // The name label carries the left border and the value the right one, so together
                // they form one box; the extra 2 pixels hold the border lines.
                lblText.BorderThickness = new Thickness(0.0, 1.0, 1.0, 1.0);
                lblDataName.BorderThickness = new Thickness(1.0, 1.0, 0.0, 1.0);
                // lblDataName.Width takes the combined width before the border pixels are added.
                lblDataName.Width = w;
                w += 2;
                h += 2;
            }
            else
            {
                lblDataName.Visibility = Visibility.Collapsed;
                lblText.BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
                lblDataName.BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
            }


            // Only a size lying wholly inside the canvas is stored; otherwise a message is shown,
            // the size is unchanged and UpdateDisplay is skipped.
            if ((PosX >= 0) && ((PosX + w) <= ScreenView.ObjectsCanvas.Width) && (PosY >= 0) && ((PosY + h) <= ScreenView.ObjectsCanvas.Height))
            {
                Width = w;
                Height = h;
                // The size is cast to ushort when stored on the GalvozaDigit, truncating any fraction.
                XapParent.Width = (ushort)w;
                XapParent.Height = (ushort)h;
                OnLabelSizeChanged(w, h);
            }
            else
            {
                MessageBox.Show(System.Windows.Application.Current.Resources["ComponentSizeErrorText"].ToString());
                return false;
            }

            UpdateDisplay();

            return true;
        }

        public override void UpdateDisplay()
        {
            // The size comes from iFontSizeType in the iFontFamily table, while the family name
            // comes from the document's CurrentConfigFontFamily.
            lblText.FontSize = ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iHeight;
            lblText.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), ScreenView._doc.tableFonts[ScreenView._doc.CurrentConfigFontFamily].sName);
            lblDataName.FontSize = ScreenView._doc.tableFonts[iFontFamily].pSizes[iFontSizeType].iHeight;
            lblDataName.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), ScreenView._doc.tableFonts[ScreenView._doc.CurrentConfigFontFamily].sName);
            UpdateColors();
        }

        internal void SetDisplayFormat()
        {
            // Reapplies the layout stored on XapData with the current label flag and types, so
            // SetFormat's selection check applies here too.
            SetFormat(XapData.IntPart, XapData.FloatPart, XapData.Sign, bDisplayLabel, iDigitsType, iDigitsTypeFormat);
        }
    }
}
