/*
 * Draws a progress-bar widget as two WPF Path rectangles and hands each one to the subscribers of
 * OnGraphicPathNeedsUpdate. The constructor reads the GalvozaProgressBar parent to choose the
 * colour mode, the fill direction and the orientation, sets the scale to 0 to 100 and passes the
 * thresholds from XapData to SetTriggers. Each UpdateDisplay call first sends a full-size
 * background, filled either with a gradient whose stops sit at the thresholds or with the plain
 * background colour. It then sends the value shape, sized from valueXapData. The threshold fields
 * are clamped for the drawing pass and restored afterwards.
 */
using DashEditor.Model.Graphics;
using DashEditor.Views;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DashEditor.Model.DisplayObjects
{
    public class DisplayProgressBar : DisplayDrawingObject
    {
        /// <summary>
        /// The constructor casts XapParent to GalvozaProgressBar, so it expects obj to give a
        /// progress-bar parent; a different parent type makes the cast null and the first access
        /// throws.
        /// </summary>
        public DisplayProgressBar(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {
            // A solid-colour bar gets the continuous colour mode, in which UpdateDisplay paints a
            // plain background and colours the value shape by its band. Otherwise the discrete
            // mode shows the threshold gradient behind a mask.
            if ((this.XapParent as GalvozaProgressBar).SolidColor)
            {
                this.colorMode = eColorMode.ENUM_COLORMODE_CONTINUOUS;
            }
            else
            {
                this.colorMode = eColorMode.ENUM_COLORMODE_DISCRETE;
            }

            // Direction true sets bTrigo, which reverses the fill: horizontal bars then grow from
            // the right edge and vertical bars from the top.
            if ((this.XapParent as GalvozaProgressBar).Direction == true)
            {
                this.bTrigo = true;
            }
            else
            {
                this.bTrigo = false;
            }

            // Horizontal bars take the DISCRETE graph type and vertical bars take CONTINUOUS.
            // UpdateDisplay uses this type to choose Width or Height as the measured length and to
            // set the gradient axis.
            if ((this.XapParent as GalvozaProgressBar).Horizontal)
            {
                this.iBarGraphType = eGraphType.ENUM_JAUGETYPE_DISCRETE;
            }
            else
            {
                this.iBarGraphType = eGraphType.ENUM_JAUGETYPE_CONTINUOUS;
            }

            // With clipping on, the gradient stops sit at the threshold positions on the scale
            // instead of at even fifths.
            bColorClipOnValues = true;

            this.SetGraphScale("0", "100");

            this.SetTriggers(this.XapData.ALVal.ToString(), this.XapData.WLVal.ToString(), this.XapData.WHVal.ToString(), this.XapData.ALHVal.ToString());
            this.SetColor(System.Windows.Media.Colors.DimGray, System.Windows.Media.Colors.Green, System.Windows.Media.Colors.Yellow, System.Windows.Media.Colors.Orange, System.Windows.Media.Colors.OrangeRed, System.Windows.Media.Colors.Red, obj);
        }

        /// <summary>
        /// Starts with an empty delegate, so UpdateDisplay can raise it with no subscribers and no
        /// null check. It fires twice per redraw.
        /// </summary>
        public event OnGraphicPathNeedsToBeUpdated OnGraphicPathNeedsUpdate = delegate { };

        /// <summary>
        /// Rebuilds both shapes from scratch on every call and never reuses the Path objects from
        /// the previous call.
        /// </summary>
        public override void UpdateDisplay()
        {
            _point_collection = new PointCollection();
            _path_figure = new PathFigure();
            _path_geometry = new PathGeometry();
            _path = new Path();

            _point_collection.Add(new Point(0, 0));
            _point_collection.Add(new Point(Width, 0));
            _point_collection.Add(new Point(Width, Height));
            _point_collection.Add(new Point(0, Height));
            // StartPoint is the first corner and the loop adds a segment back to that same corner,
            // so the first segment has zero length. The fill closes the outline to the start
            // point, which gives a Width by Height rectangle.
            _path_figure.StartPoint = _point_collection[0];
            for (int indexPoint = 0; indexPoint < _point_collection.Count; indexPoint++)
            {
                _path_figure.Segments.Add(new LineSegment(_point_collection[indexPoint], true));
            }
            _path_geometry.Figures.Add(_path_figure);
            _path.Data = _path_geometry;
            // Subscribers can tell the background from the later value shape by this Name.
            _path.Name = "background";

            var BackColor = new System.Windows.Media.Color();
            // BG is packed as ARGB, so 0x80336699 gives R=0x33, G=0x66, B=0x99 and A=0x80. Unlike
            // the band colours, the background keeps the alpha from BG.
            BackColor.R = (byte)((this.XapParent.BG & 0x00FF0000) >> 16);
            BackColor.G = (byte)((this.XapParent.BG & 0x0000FF00) >> 8);
            BackColor.B = (byte)((this.XapParent.BG & 0x000000FF) >> 0);
            BackColor.A = (byte)((this.XapParent.BG & 0xFF000000) >> 24);

            LinearGradientBrush _gradient;

            // A horizontal bar's gradient runs from left to right and a vertical one from top to
            // bottom, so offset 0 is the left or top edge.
            switch (this.iBarGraphType)
            {
                case eGraphType.ENUM_JAUGETYPE_DISCRETE:
                    _gradient = new LinearGradientBrush(new GradientStopCollection(), new Point(0, 0.5), new Point(1, 0.5));
                    break;
                case eGraphType.ENUM_JAUGETYPE_CONTINUOUS:
                    _gradient = new LinearGradientBrush(new GradientStopCollection(), new Point(0.5, 0), new Point(0.5, 1));
                    break;
                default:
                    _gradient = new LinearGradientBrush(new GradientStopCollection(), new Point(0.5, 0), new Point(0.5, 1));
                    break;
            }

            var colorAL = new System.Windows.Media.Color();
            var colorWL = new System.Windows.Media.Color();
            var colorN = new System.Windows.Media.Color();
            var colorWH = new System.Windows.Media.Color();
            var colorAH = new System.Windows.Media.Color();

            // Band colours use only the low 24 bits of each packed value and are always opaque.
            colorAL.R = (byte)((this.XapData.AL & 0x00FF0000) >> 16);
            colorAL.G = (byte)((this.XapData.AL & 0x0000FF00) >> 8);
            colorAL.B = (byte)((this.XapData.AL & 0x000000FF) >> 0);
            colorAL.A = 255;

            colorWL.R = (byte)((this.XapData.WL & 0x00FF0000) >> 16);
            colorWL.G = (byte)((this.XapData.WL & 0x0000FF00) >> 8);
            colorWL.B = (byte)((this.XapData.WL & 0x000000FF) >> 0);
            colorWL.A = 255;

            colorN.R = (byte)((this.XapData.N & 0x00FF0000) >> 16);
            colorN.G = (byte)((this.XapData.N & 0x0000FF00) >> 8);
            colorN.B = (byte)((this.XapData.N & 0x000000FF) >> 0);
            colorN.A = 255;

            colorWH.R = (byte)((this.XapData.WH & 0x00FF0000) >> 16);
            colorWH.G = (byte)((this.XapData.WH & 0x0000FF00) >> 8);
            colorWH.B = (byte)((this.XapData.WH & 0x000000FF) >> 0);
            colorWH.A = 255;

            colorAH.R = (byte)((this.XapData.AH & 0x00FF0000) >> 16);
            colorAH.G = (byte)((this.XapData.AH & 0x0000FF00) >> 8);
            colorAH.B = (byte)((this.XapData.AH & 0x000000FF) >> 0);
            colorAH.A = 255;


            double max = 0;
            double min = 0;
            max = valueMax;
            min = valueMin;

            // The thresholds are saved here and written back at the end, so the clamping below
            // only affects this drawing pass.
            double valueS1Temp = valueS1;
            double valueS2Temp = valueS2;
            double valueS3Temp = valueS3;
            double valueS4Temp = valueS4;

            // Out-of-scale thresholds are moved to an end of the scale: the two upper ones go to
            // valueMax and the two lower ones to valueMin. On 0..100, a valueS4 of 120 becomes
            // 100, so its stop lands on an edge.
            if (valueS4 > valueMax || valueS4 < valueMin)
            {
                valueS4 = valueMax;
            }
            if (valueS3 > valueMax || valueS3 < valueMin)
            {
                valueS3 = valueMax;
            }
            if (valueS2 > valueMax || valueS2 < valueMin)
            {
                valueS2 = valueMin;
            }
            if (valueS1 > valueMax || valueS1 < valueMin)
            {
                valueS1 = valueMin;
            }

            // valueRange turns a scale value into a gradient offset between 0 and 1.
            double valueRange = max - min;

            // In all four orientation and direction cases, the min end of the gradient sits on the
            // edge the value shape grows from, so the colours line up with the scale under the
            // bar.
            if (bTrigo)
            {
                if (iBarGraphType == eGraphType.ENUM_JAUGETYPE_DISCRETE)
                {
                    if (bColorClipOnValues)
                    {
                        // Offsets are measured from max for the reversed direction. On 0..100 with
                        // S4=90, colorAH stops at (100-90)/100 = 0.1.
                        _gradient.GradientStops.Add(new GradientStop(colorAH, (max - valueS4) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorWH, (max - valueS3) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorN, (max - valueS2) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorWL, (max - valueS1) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorAL, 1));
                    }
                    else
                    {
                        // Without clipping, the five colours sit at fixed fifths and ignore the
                        // thresholds. They are listed from AH to AL here to match the layout with
                        // max at offset 0.
                        _gradient.GradientStops.Add(new GradientStop(colorAH, 0.2));
                        _gradient.GradientStops.Add(new GradientStop(colorWH, 0.4));
                        _gradient.GradientStops.Add(new GradientStop(colorN, 0.6));
                        _gradient.GradientStops.Add(new GradientStop(colorWL, 0.8));
                        _gradient.GradientStops.Add(new GradientStop(colorAL, 1));
                    }
                }
                else
                {
                    // A reversed vertical bar fills from the top, so the top of the gradient is
                    // min.
                    if (bColorClipOnValues)
                    {
                        _gradient.GradientStops.Add(new GradientStop(colorAL, 0));
                        // Offsets are measured from min. On 0..100 with S1=20, colorWL stops at
                        // 0.2.
                        _gradient.GradientStops.Add(new GradientStop(colorWL, (valueS1 - min) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorN, (valueS2 - min) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorWH, (valueS3 - min) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorAH, (valueS4 - min) / valueRange));
                    }
                    else
                    {
                        _gradient.GradientStops.Add(new GradientStop(colorAL, 0.2));
                        _gradient.GradientStops.Add(new GradientStop(colorWL, 0.4));
                        _gradient.GradientStops.Add(new GradientStop(colorN, 0.6));
                        _gradient.GradientStops.Add(new GradientStop(colorWH, 0.8));
                        _gradient.GradientStops.Add(new GradientStop(colorAH, 1));
                    }
                }
            }
            else
            {
                // A normal horizontal bar has min at the left and uses the same stops as the
                // reversed vertical case.
                if (iBarGraphType == eGraphType.ENUM_JAUGETYPE_DISCRETE)
                {
                    if (bColorClipOnValues)
                    {
                        _gradient.GradientStops.Add(new GradientStop(colorAL, 0));
                        _gradient.GradientStops.Add(new GradientStop(colorWL, (valueS1 - min) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorN, (valueS2 - min) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorWH, (valueS3 - min) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorAH, (valueS4 - min) / valueRange));
                    }
                    else
                    {
                        _gradient.GradientStops.Add(new GradientStop(colorAL, 0.2));
                        _gradient.GradientStops.Add(new GradientStop(colorWL, 0.4));
                        _gradient.GradientStops.Add(new GradientStop(colorN, 0.6));
                        _gradient.GradientStops.Add(new GradientStop(colorWH, 0.8));
                        _gradient.GradientStops.Add(new GradientStop(colorAH, 1));
                    }
                }
                else
                {
                    // A normal vertical bar fills from the bottom, so offset 0 at the top is max
                    // and offsets count down from it. On 0..100 with S1=20, colorWL stops at 0.8.
                    if (bColorClipOnValues)
                    {
                        _gradient.GradientStops.Add(new GradientStop(colorAH, (max - valueS4) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorWH, (max - valueS3) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorN, (max - valueS2) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorWL, (max - valueS1) / valueRange));
                        _gradient.GradientStops.Add(new GradientStop(colorAL, 1));
                    }
                    else
                    {
                        _gradient.GradientStops.Add(new GradientStop(colorAH, 0.2));
                        _gradient.GradientStops.Add(new GradientStop(colorWH, 0.4));
                        _gradient.GradientStops.Add(new GradientStop(colorN, 0.6));
                        _gradient.GradientStops.Add(new GradientStop(colorWL, 0.8));
                        _gradient.GradientStops.Add(new GradientStop(colorAL, 1));
                    }
                }
            }

            _path.StrokeThickness = 0;
            
            // In discrete mode the gradient is the background, and the value shape later covers
            // the unfilled part in BG, so the gradient shows only up to the value. In continuous
            // mode the background is plain BG and the value shape carries the band colour.
            if (this.colorMode == eColorMode.ENUM_COLORMODE_DISCRETE)
            {
                _path.Fill = _gradient;
            }
            else
            {
                _path.Fill = new SolidColorBrush(BackColor);
            }
            // First raise, which sends the background path.
            OnGraphicPathNeedsUpdate(_path);

            // width_unit is pixels per scale unit along the measured length. Width 200 on 0..100
            // gives 2, so a valueXapData of 30 spans 60 pixels. The min * width_unit terms below
            // shift scales that do not start at 0.
            double width_unit = 0;

            switch (this.iBarGraphType)
            {
                case eGraphType.ENUM_JAUGETYPE_DISCRETE:
                    width_unit = Width / (valueMax - valueMin);
                    break;
                case eGraphType.ENUM_JAUGETYPE_CONTINUOUS:
                    width_unit = Height / (valueMax - valueMin);
                    break;
                default:
                    width_unit = Width / (valueMax - valueMin);
                    break;
            }

            // New objects are built here, so the background path already sent to subscribers is
            // left as it was.
            _point_collection = new PointCollection();
            _path_figure = new PathFigure();
            _path_geometry = new PathGeometry();
            _path = new Path();
            switch (this.iBarGraphType)
            {
                // Vertical bar: in continuous colour mode the shape is the filled part, and in
                // discrete mode it is the unfilled part, drawn as a mask.
                case eGraphType.ENUM_JAUGETYPE_CONTINUOUS:
                    if (this.bTrigo)
                    {
                        if (this.colorMode == eColorMode.ENUM_COLORMODE_CONTINUOUS)
                        {
                            _point_collection.Add(new Point(0, 0));
                            _point_collection.Add(new Point(Width, 0));
                            // Reversed: the filled part hangs from the top. With Height 100, a
                            // 0..100 scale and value 30, it spans y 0 to 30.
                            _point_collection.Add(new Point(Width, this.valueXapData * width_unit - min * width_unit));
                            _point_collection.Add(new Point(0, this.valueXapData * width_unit - min * width_unit));
                        }
                        else
                        {
                            _point_collection.Add(new Point(Width, this.valueXapData * width_unit - min * width_unit));
                            _point_collection.Add(new Point(0, this.valueXapData * width_unit - min * width_unit));
                            _point_collection.Add(new Point(0, Height));
                            _point_collection.Add(new Point(Width, Height));
                        }
                    }
                    else
                    {
                        if (this.colorMode == eColorMode.ENUM_COLORMODE_CONTINUOUS)
                        {
                            _point_collection.Add(new Point(0, Height));
                            _point_collection.Add(new Point(Width, Height));
                            // Normal: the filled part grows up from the bottom, and the same
                            // numbers give y 70 to 100.
                            _point_collection.Add(new Point(Width, Height - this.valueXapData * width_unit + min * width_unit));
                            _point_collection.Add(new Point(0, Height - this.valueXapData * width_unit + min * width_unit));
                        }
                        else
                        {
                            // The mask covers the area from the value line up to the top.
                            _point_collection.Add(new Point(Width, Height - this.valueXapData * width_unit + min * width_unit));
                            _point_collection.Add(new Point(0, Height - this.valueXapData * width_unit + min * width_unit));
                            _point_collection.Add(new Point(0, 0));
                            _point_collection.Add(new Point(Width, 0));
                        }
                    }
                    break;
                // Horizontal bar, with the same split between the filled part and the mask.
                case eGraphType.ENUM_JAUGETYPE_DISCRETE:
                    if (this.bTrigo)
                    {
                        if (this.colorMode == eColorMode.ENUM_COLORMODE_CONTINUOUS)
                        {
                            _point_collection.Add(new Point(Width, 0));
                            _point_collection.Add(new Point(Width, Height));
                            // Reversed: the filled part grows from the right. With Width 200, a
                            // 0..100 scale and value 30, it covers x 140 to 200.
                            _point_collection.Add(new Point(Width - (this.valueXapData * width_unit - min * width_unit), Height));
                            _point_collection.Add(new Point(Width - (this.valueXapData * width_unit - min * width_unit), 0));
                        }
                        else
                        {
                            // The mask covers the area from the left edge to the value line.
                            _point_collection.Add(new Point(Width - (this.valueXapData * width_unit - min * width_unit), Height));
                            _point_collection.Add(new Point(0, Height));
                            _point_collection.Add(new Point(0, 0));
                            _point_collection.Add(new Point(Width - (this.valueXapData * width_unit - min * width_unit), 0));
                        }
                    }
                    else
                    {
                        if (this.colorMode == eColorMode.ENUM_COLORMODE_CONTINUOUS)
                        {
                            _point_collection.Add(new Point(0, 0));
                            // Normal: in the same example, the filled part runs from x 0 to 60.
                            _point_collection.Add(new Point((this.valueXapData * width_unit - min * width_unit), 0));
                            _point_collection.Add(new Point((this.valueXapData * width_unit - min * width_unit), Height));
                            _point_collection.Add(new Point(0, Height));
                        }
                        else
                        {
                            // The mask covers the area from the value line to the right edge.
                            _point_collection.Add(new Point((this.valueXapData * width_unit - min * width_unit), 0));
                            _point_collection.Add(new Point(Width, 0));
                            _point_collection.Add(new Point(Width, Height));
                            _point_collection.Add(new Point((this.valueXapData * width_unit - min * width_unit), Height));
                        }
                    }
                    break;
                // Any other graph type uses the horizontal continuous-colour shapes.
                default:
                    if (this.bTrigo)
                    {
                        if (this.colorMode == eColorMode.ENUM_COLORMODE_CONTINUOUS)
                        {
                            _point_collection.Add(new Point(Width, 0));
                            _point_collection.Add(new Point(Width, Height));
                            _point_collection.Add(new Point(Width - (this.valueXapData * width_unit - min * width_unit), Height));
                            _point_collection.Add(new Point(Width - (this.valueXapData * width_unit - min * width_unit), 0));
                        }
                    }
                    else
                    {
                        if (this.colorMode == eColorMode.ENUM_COLORMODE_CONTINUOUS)
                        {
                            _point_collection.Add(new Point(0, 0));
                            _point_collection.Add(new Point((this.valueXapData * width_unit - min * width_unit), 0));
                            _point_collection.Add(new Point((this.valueXapData * width_unit - min * width_unit), Height));
                            _point_collection.Add(new Point(0, Height));
                        }
                    }
                    break;
            }

            // The outline is built the same way as the background rectangle.
            _path_figure.StartPoint = _point_collection[0];
            for (int indexPoint = 0; indexPoint < _point_collection.Count; indexPoint++)
            {
                _path_figure.Segments.Add(new LineSegment(_point_collection[indexPoint], true));
            }
            _path_geometry.Figures.Add(_path_figure);
            _path.Data = _path_geometry;

            var _Color = new System.Windows.Media.Color();
            // Continuous mode picks the band colour for the current value. With thresholds 10, 20,
            // 80 and 90 and a value of 85, the first three tests fail and the fourth (80 <= 85 <
            // 90) picks WH. Values at or above ALHVal fall through to AH.
            if (colorMode == eColorMode.ENUM_COLORMODE_CONTINUOUS)
            {
                if (this.valueXapData < this.XapData.ALVal)
                {
                    _Color.R = (byte)((this.XapData.AL & 0x00FF0000) >> 16);
                    _Color.G = (byte)((this.XapData.AL & 0x0000FF00) >> 8);
                    _Color.B = (byte)((this.XapData.AL & 0x000000FF) >> 0);
                    _Color.A = 255;
                }
                else if (this.valueXapData >= this.XapData.ALVal && this.valueXapData < this.XapData.WLVal)
                {
                    _Color.R = (byte)((this.XapData.WL & 0x00FF0000) >> 16);
                    _Color.G = (byte)((this.XapData.WL & 0x0000FF00) >> 8);
                    _Color.B = (byte)((this.XapData.WL & 0x000000FF) >> 0);
                    _Color.A = 255;
                }
                else if (this.valueXapData >= this.XapData.WLVal && this.valueXapData < this.XapData.WHVal)
                {
                    _Color.R = (byte)((this.XapData.N & 0x00FF0000) >> 16);
                    _Color.G = (byte)((this.XapData.N & 0x0000FF00) >> 8);
                    _Color.B = (byte)((this.XapData.N & 0x000000FF) >> 0);
                    _Color.A = 255;
                }
                else if (this.valueXapData >= this.XapData.WHVal && this.valueXapData < this.XapData.ALHVal)
                {
                    _Color.R = (byte)((this.XapData.WH & 0x00FF0000) >> 16);
                    _Color.G = (byte)((this.XapData.WH & 0x0000FF00) >> 8);
                    _Color.B = (byte)((this.XapData.WH & 0x000000FF) >> 0);
                    _Color.A = 255;
                }
                else
                {
                    _Color.R = (byte)((this.XapData.AH & 0x00FF0000) >> 16);
                    _Color.G = (byte)((this.XapData.AH & 0x0000FF00) >> 8);
                    _Color.B = (byte)((this.XapData.AH & 0x000000FF) >> 0);
                    _Color.A = 255;
                }
            }
            else
            {
                // Discrete mode paints the mask in BG, made opaque so the gradient underneath is
                // hidden beyond the value.
                _Color.R = (byte)((this.XapParent.BG & 0x00FF0000) >> 16);
                _Color.G = (byte)((this.XapParent.BG & 0x0000FF00) >> 8);
                _Color.B = (byte)((this.XapParent.BG & 0x000000FF) >> 0);
                _Color.A = 255;
            }

            _path.StrokeThickness = 0;
            _path.Fill = new SolidColorBrush(_Color);
            _path.Name = "value";

            // Second raise, which sends the value path, named value.
            OnGraphicPathNeedsUpdate(_path);

            // Restore the unclamped thresholds saved before drawing.
            this.valueS1 = valueS1Temp;
            this.valueS2 = valueS2Temp;
            this.valueS3 = valueS3Temp;
            this.valueS4 = valueS4Temp;
        }
    }
}
