/*
 * Draws an arc-shaped gauge as WPF Path polygons and hands them to listeners through
 * OnGraphicPathNeedsUpdate. The constructor copies the angles, thickness, direction, bar count and
 * graph mode from the GalvozaGauge parent, then SetJaugeType and UpdateDisplay build the shapes.
 * UpdateDisplay calls CreateArc once for a continuous band, or once per bar. Each CreateArc call
 * first emits a background band over its angle range, then a second band filled up to the angle
 * that valueXapData maps to. The shared _path, _path_figure, _path_geometry and parc fields must
 * be fresh before every CreateArc call, because it appends segments to them.
 */
using DashEditor.Model.Graphics;
using DashEditor.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DashEditor.Utils;


namespace DashEditor.Model.DisplayObjects
{
    public class DisplayGauge : DisplayDrawingObject
    {
        /// <summary>
        /// Working polygon for the band being built. poly holds the outer edge forward and the
        /// inner edge backward, and x0, y0, x1 and y1 track its bounding box.
        /// </summary>
        arcStruct parc;

        /// <summary>
        /// Raised with each finished Path. The empty default delegate lets the code raise the event
        /// without a null check.
        /// </summary>
        public event OnGraphicPathNeedsToBeUpdated OnGraphicPathNeedsUpdate = delegate (Path a) { };
        /// <summary>
        /// Notifies listeners that size of the gauge needs to be updated
        /// </summary>
        public event OnDrawingObjectNeedsToBeResized OnDrawingObjectNeedsResize = delegate (double a, double b, bool c) { };

        /// <summary>
        /// The parent must be a GalvozaGauge; with any other parent the as-casts give null and the
        /// property reads throw.
        /// </summary>
        public DisplayGauge(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {            
            angleMin = (XapParent as GalvozaGauge).Angle1;
            angleMax = (XapParent as GalvozaGauge).Angle2;

            // One thickness value is taken from both radii, so the band is equally thick
            // horizontally and vertically.
            iEpaisseurH = (XapParent as GalvozaGauge).Thickness;
            iEpaisseurW = (XapParent as GalvozaGauge).Thickness;

            // bTrigo picks the drawing order in UpdateDisplay and CreateArc: true fills from the
            // low angle upward, and false fills from angleMax downward.
            if ((XapParent as GalvozaGauge).Direction)
            {
                bTrigo = true;
            }
            else
            {
                bTrigo = false;
            }

            valueNbBars = (XapParent as GalvozaGauge).NbBars;
            // The radii are half the object's size, so the arc touches the edges of its box;
            // unequal width and height give an elliptical arc.
            radiusX = Width / 2;
            radiusY = Height / 2;

            if ((XapParent as GalvozaGauge).ContinuousGraph == true)
                iBarGraphType = eGraphType.ENUM_JAUGETYPE_CONTINUOUS;
            else
                iBarGraphType = eGraphType.ENUM_JAUGETYPE_DISCRETE;

            // The value starts at half of valueMax, so the value band is drawn partly filled from
            // the start.
            valueXapData = valueMax / 2;
            oldXmax = Width;
            oldYmax = Height;

            // ContinuousGraph selects the layout: 1 continuous, 0 discrete with valueNbBars bars.
            SetJaugeType((XapParent as GalvozaGauge).ContinuousGraph ? 1 : 0, valueNbBars);
            SetColor(Colors.DimGray, Colors.Green, Colors.Yellow, Colors.Orange, Colors.OrangeRed, Colors.Red, obj);

            // The center adds PosX and PosY, so the arc points carry the object's position rather
            // than being relative to its box.
            iCenterX = PosX + (Width / 2);
            iCenterY = PosY + (Height / 2);

            // UpdateDisplay needs the center set just above. It raises the background and value
            // paths before SetJaugeFormat runs.
            UpdateDisplay();
            SetJaugeFormat(angleMin.ToString(), angleMax.ToString(), iEpaisseurW.ToString(), iEpaisseurH.ToString(), bTrigo, iStrokeThicknessX.ToString(), bDisplayInternalJauge, "");
        }

        /// <summary>
        /// iType 0 selects discrete bars and 1 selects continuous; any other value, or a parent
        /// that is not exactly a GalvozaGauge, is ignored.
        /// </summary>
        public void SetJaugeType(int iType, int nbBars = 0)
        {
            // saveMin and saveMax are the angles that get widened; iAngleMin and iAngleMax are
            // their normalized copies, used to measure the span.
            int saveMin = angleMin;
            int saveMax = angleMax;
            int iAngleMin = saveMin;
            int iAngleMax = saveMax;
            int iNegCount;

            if (XapParent.GetType() == typeof(GalvozaGauge) && (iType >= 0 && iType <= 1))
            {
                if (iType == 0)
                {
                    // Fewer than one bar falls back to 10 bars.
                    if (nbBars < 1)
                        nbBars = 10;

                    iNegCount = 0;
                    // Normalization lifts a negative start by whole turns. It then lifts the end
                    // by at least as many turns, and further until it exceeds the start. For
                    // example, -45..225 becomes 315..585, a span of 270.
                    while (iAngleMin < 0)
                    {
                        iAngleMin += 360;
                        iNegCount++;
                    }

                    while (iAngleMin >= iAngleMax || iNegCount > 0)
                    {
                        iAngleMax += 360;
                        iNegCount--;
                    }

                    // Widens the range one degree at a time until the span divides evenly into
                    // nbBars bars of at least 3 degrees each. The end moves up unless it is
                    // already at 360, in which case the start moves down. For example, 0..100 with
                    // 7 bars grows to 0..105, or 15 degrees per bar.
                    while (((iAngleMax - iAngleMin) % nbBars != 0) || (((iAngleMax - iAngleMin) / nbBars) < 3))
                    {
                        if (saveMax == 360)
                            saveMin--;
                        else
                            saveMax++;

                        iNegCount = 0;
                        iAngleMin = saveMin;
                        iAngleMax = saveMax;

                        while (iAngleMin < 0)
                        {
                            iAngleMin += 360;
                            iNegCount++;
                        }

                        while (iAngleMin >= iAngleMax || iNegCount > 0)
                        {
                            iAngleMax += 360;
                            iNegCount--;
                        }
                    }

                    // A span over a full turn keeps the previous bar count. For example, 0..360
                    // with 7 bars widens to -4..360, a span of 364, so valueNbBars is not changed.
                    if ((iAngleMax - iAngleMin) <= 360)
                        valueNbBars = nbBars;
                    iBarGraphType = eGraphType.ENUM_JAUGETYPE_DISCRETE;
                    // The widened saveMin and saveMax are passed on, not angleMin and angleMax.
                    SetJaugeFormat(saveMin.ToString(), saveMax.ToString(), iEpaisseurW.ToString(), iEpaisseurH.ToString(), bTrigo, iStrokeThicknessX.ToString(), bDisplayInternalJauge, iMarge.ToString());
                }
                else
                {
                    // Continuous mode ignores nbBars and the angle widening, and redraws at once
                    // through UpdateDisplay.
                    iBarGraphType = eGraphType.ENUM_JAUGETYPE_CONTINUOUS;
                    UpdateDisplay();
                }
            }
        }

        public override void UpdateDisplay()
        {
            // Any exception is caught and ends drawing with no message. This includes the
            // DivideByZeroException that a valueNbBars of 0 causes in the integer divisions below.
            try
            {
                // Fresh drawing objects are needed because CreateArc appends segments to the
                // current _path_figure.
                _path_figure = new PathFigure();
                _path_geometry = new PathGeometry();
                _path = new Path();
                parc = new arcStruct();

                if (iBarGraphType == eGraphType.ENUM_JAUGETYPE_CONTINUOUS)
                {
                    CreateArc(angleMin, angleMax, true);
                }
                else
                {
                    // Each bar is shortened by 4 degrees to leave a gap. For example, a 100-degree
                    // sweep with 10 bars gives 6-degree bars spaced 10 degrees apart. Bars spaced
                    // 3 or 4 degrees apart get a smaller gap, so each keeps at least 1 degree.
                    int value_angle_marge = Math.Min(4, (angleMax - angleMin) / valueNbBars - 1);
                    int iDiff = 0;
                    int iEnd_angle = 0;
                    // val_arc is the drawn width of one bar: the per-bar step, truncated to whole
                    // degrees, minus the gap.
                    double val_arc = ((angleMax - angleMin) / valueNbBars) - value_angle_marge;

                    for (int i = 0; i < valueNbBars; i++)
                    {
                        // With bTrigo the bars are produced from angleMax downward, otherwise from
                        // angleMin upward; both give the same set of bars. For 0..100 with 10
                        // bars, i = 0 gives 94..100 with bTrigo and 4..10 without it. Each bar's
                        // gap sits on its low-angle side.
                        if (bTrigo)
                        {
                            iEnd_angle = (int)(angleMax - (i * (val_arc + value_angle_marge)));
                            iDiff = (int)(iEnd_angle - val_arc);
                        }
                        else
                        {
                            iEnd_angle = (int)((angleMin + val_arc + value_angle_marge) + (i * (val_arc + value_angle_marge)));
                            iDiff = (int)(iEnd_angle - val_arc);
                        }

                        // Each bar starts from new objects, so its polygon does not join the
                        // previous bar's.
                        _path_figure = new PathFigure();
                        _path_geometry = new PathGeometry();
                        _path = new Path();
                        parc = new arcStruct();
                        CreateArc(iDiff, iEnd_angle, false);            
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds one band between aMin and aMax degrees, with one point per whole degree on both
        /// the outer and inner edge, and emits it in the background color. It then builds and emits
        /// the value band over the same slot, or returns early when the value does not reach a
        /// discrete bar.
        /// </summary>
        private void CreateArc(int aMin, int aMax, bool isContinuous)
        {
            parc.smin = 0.0f;
            // There are nb_line points per edge, one per degree with both ends included, so 0..10
            // gives 11. poly has two slots per point.
            parc.nb_line = aMax - aMin + 1;

            List<Point> origin_list = new List<Point>();

            for (int i = 0; i < parc.nb_line * 2; i++)
            {
                origin_list.Insert(i, new Point());
            }

            parc.poly = new PointCollection(origin_list);
            parc.x0 = parc.y0 = 10000;
            parc.x1 = parc.y1 = -10000;
            // Step between points. For the background band it is exactly one degree, since nb_line
            // - 1 equals aMax - aMin.
            double smax = (aMax - aMin * 1.0f) / (1.0f * parc.nb_line - 1.0f);

            for (int i = 0; i < parc.nb_line; i++)
            {
                // Degrees are converted to radians for Math.Cos and Math.Sin. y is negated because
                // screen y grows downward, so rising angles turn counterclockwise from the
                // positive x axis.
                double s = (aMin + smax * i) * 0.01745329251994;
                double cs = Math.Cos(s);
                double sn = Math.Sin(s);
                int xx1 = (int)(radiusX * cs + iCenterX);
                int yy1 = (int)(-1 * radiusY * sn + iCenterY);
                int xx2 = (int)((radiusX - iEpaisseurW) * cs + iCenterX);
                int yy2 = (int)(-1 * (radiusY - iEpaisseurH) * sn + iCenterY);

                // Outer points fill the front of poly in order, and inner points fill the back in
                // reverse. Walking poly therefore traces the outer edge, crosses to the inner edge
                // and runs back, outlining the band.
                parc.poly[i] = new Point(xx1, yy1);
                parc.poly[parc.nb_line * 2 - i - 1] = new Point(xx2, yy2);

                if (xx1 < parc.x0)
                    parc.x0 = xx1;
                if (xx1 > parc.x1)
                    parc.x1 = xx1;
                if (xx2 < parc.x0)
                    parc.x0 = xx2;
                if (xx2 > parc.x1)
                    parc.x1 = xx2;
                if (yy1 < parc.y0)
                    parc.y0 = yy1;
                if (yy1 > parc.y1)
                    parc.y1 = yy1;
                if (yy2 < parc.y0)
                    parc.y0 = yy2;
                if (yy2 > parc.y1)
                    parc.y1 = yy2;
            }

            // The figure starts at the first outer point and draws straight segments through every
            // following slot.
            _path_figure.StartPoint = parc.poly[0];

            for (int w = 1; w < parc.poly.Count; w++)
            {
                _path_figure.Segments.Add(new LineSegment(parc.poly[w], true));
            }

            _path_geometry.Figures.Add(_path_figure);
            _path.Data = _path_geometry;
            _color = new Color();
            // A zero stroke with a fill shows the band as a solid shape in _colorBG.
            _path.StrokeThickness = 0.0f;
            _path.Fill = new SolidColorBrush(_colorBG);
            OnGraphicPathNeedsUpdate(_path);

            origin_list.Clear();

            // The background path has already gone to listeners, so new objects are made for the
            // value band.
            _path_figure = new PathFigure();
            _path_geometry = new PathGeometry();
            _path = new Path();
            parc = new arcStruct();

            parc.smin = 0.0f;
            parc.nb_line = aMax - aMin + 1;

            origin_list = new List<Point>();

            for (int i = 0; i < parc.nb_line * 2; i++)
            {
                origin_list.Insert(i, new Point());
            }

            parc.poly = new PointCollection(origin_list);
            parc.x0 = parc.y0 = 10000;
            parc.x1 = parc.y1 = -10000;
            // The value-to-angle mapping is linear, with valueMax landing on angleMax and valueMin
            // on angleMin. With angles 0..200 and values 0..100, t is 2 and offset is 0, so a
            // value of 50 gives 100 degrees.
            double t = (angleMax - angleMin) / (valueMax - valueMin);
            double offset = angleMax - (t * valueMax);
            double calculArc = (t * valueXapData) + offset;

            if (isContinuous)
            {
                // The continuous value band keeps nb_line points but spreads them over calculArc -
                // aMin degrees instead of the full range.
                smax = (calculArc - aMin * 1.0f) / (1.0f * parc.nb_line - 1.0f);
            }
            else
            {
                smax = (aMax - aMin * 1.0f) / (1.0f * parc.nb_line - 1.0f);
            }

            if (bTrigo)
            {
                // With bTrigo the value band grows up from the low end. A discrete bar is drawn
                // only once the value angle reaches the bar's end angle; otherwise the method
                // returns after emitting just the background.
                if (!isContinuous && calculArc < aMax)
                    return;

                for (int i = 0; i < parc.nb_line; i++)
                {
                    double s = (aMin + smax * i) * 0.01745329251994;
                    double cs = Math.Cos(s);
                    double sn = Math.Sin(s);
                    int xx1 = (int)(radiusX * cs + iCenterX);
                    int yy1 = (int)(-1 * radiusY * sn + iCenterY);
                    int xx2 = (int)((radiusX - iEpaisseurW) * cs + iCenterX);
                    int yy2 = (int)(-1 * (radiusY - iEpaisseurH) * sn + iCenterY);

                    parc.poly[i] = new Point(xx1, yy1);
                    parc.poly[parc.nb_line * 2 - i - 1] = new Point(xx2, yy2);

                    if (xx1 < parc.x0)
                        parc.x0 = xx1;
                    if (xx1 > parc.x1)
                        parc.x1 = xx1;
                    if (xx2 < parc.x0)
                        parc.x0 = xx2;
                    if (xx2 > parc.x1)
                        parc.x1 = xx2;
                    if (yy1 < parc.y0)
                        parc.y0 = yy1;
                    if (yy1 > parc.y1)
                        parc.y1 = yy1;
                    if (yy2 < parc.y0)
                        parc.y0 = yy2;
                    if (yy2 > parc.y1)
                        parc.y1 = yy2;
                }
            }
            else
            {
                // The band grows down from angleMax, so a discrete bar is filled once the value
                // angle reaches its start mirrored across the range.
                if (!isContinuous && ((calculArc < (angleMax + angleMin - aMin)) && calculArc != angleMax))
                    return;

                // Point i lies at aMax - smax * i, so poly[0] is at aMax and every slot is written.
                for (int i = parc.nb_line - 1; i >= 0; i--)
                {//flemme de réfléchir ça nous permet de garder le même point d'ou l'on part dans l'arc
                    // For the continuous band this covers aMax down to aMax - (calculArc - aMin).
                    // With angles 0..200 and calculArc 120, it fills 200 down to 80, the same 120
                    // degrees that the bTrigo branch fills from 0 up. With angles 0..100, the bar
                    // 94..100 is drawn once calculArc reaches 6, and the bar 4..10 only once it
                    // reaches 96.
                    double s = (aMax - smax * i) * 0.01745329251994;
                    double cs = Math.Cos(s);
                    double sn = Math.Sin(s);
                    int xx1 = (int)(radiusX * cs + iCenterX);
                    int yy1 = (int)(-1 * radiusY * sn + iCenterY);
                    int xx2 = (int)((radiusX - iEpaisseurW) * cs + iCenterX);
                    int yy2 = (int)(-1 * (radiusY - iEpaisseurH) * sn + iCenterY);

                    parc.poly[i] = new Point(xx1, yy1);
                    parc.poly[parc.nb_line * 2 - i - 1] = new Point(xx2, yy2);

                    if (xx1 < parc.x0)
                        parc.x0 = xx1;
                    if (xx1 > parc.x1)
                        parc.x1 = xx1;
                    if (xx2 < parc.x0)
                        parc.x0 = xx2;
                    if (xx2 > parc.x1)
                        parc.x1 = xx2;
                    if (yy1 < parc.y0)
                        parc.y0 = yy1;
                    if (yy1 > parc.y1)
                        parc.y1 = yy1;
                    if (yy2 < parc.y0)
                        parc.y0 = yy2;
                    if (yy2 > parc.y1)
                        parc.y1 = yy2;
                }
            }

            _path_figure.StartPoint = parc.poly[0];

            for (int w = 1; w < parc.poly.Count; w++)
            {
                _path_figure.Segments.Add(new LineSegment(parc.poly[w], true));
            }

            _path_geometry.Figures.Add(_path_figure);
            _path.Data = _path_geometry;
            // _color is reset, then set by UpdateColors before the brush is created from it.
            _color = new Color();
            UpdateColors();
            _path.StrokeThickness = 0.0f;
            _path.Fill = new SolidColorBrush(_color);
            OnGraphicPathNeedsUpdate(_path);
        }

        /// <summary>
        /// Picks one of five packed 0xRRGGBB colors by the threshold band that valueXapData falls
        /// in. Below ALVal it uses AL, then WL up to WLVal, N up to WHVal and WH up to ALHVal;
        /// every other value, such as one at or above ALHVal, gets AH. Alpha is always opaque. The
        /// ref parameter shadows the _color field, so only the caller's variable changes.
        /// </summary>
        private void ApplyColors(ref Color _color)
        {
            if (valueXapData < XapData.ALVal)
            {
                // For example, 0x00FF8000 splits into R 255, G 128 and B 0.
                _color.R = (byte)((XapData.AL & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.AL & 0xFF00) >> 8);
                _color.B = (byte)(XapData.AL & 0xFF);
                _color.A = 0xFF;
            }
            else if (valueXapData >= XapData.ALVal && valueXapData < XapData.WLVal)
            {
                _color.R = (byte)((XapData.WL & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.WL & 0xFF00) >> 8);
                _color.B = (byte)(XapData.WL & 0xFF);
                _color.A = 0xFF;
            }
            else if (valueXapData >= XapData.WLVal && valueXapData < XapData.WHVal)
            {
                _color.R = (byte)((XapData.N & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.N & 0xFF00) >> 8);
                _color.B = (byte)(XapData.N & 0xFF);
                _color.A = 0xFF;
            }
            else if (valueXapData >= XapData.WHVal && valueXapData < XapData.ALHVal)
            {
                _color.R = (byte)((XapData.WH & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.WH & 0xFF00) >> 8);
                _color.B = (byte)(XapData.WH & 0xFF);
                _color.A = 0xFF;
            }
            else
            {
                _color.R = (byte)((XapData.AH & 0xFF0000) >> 16);
                _color.G = (byte)((XapData.AH & 0xFF00) >> 8);
                _color.B = (byte)(XapData.AH & 0xFF);
                _color.A = 0xFF;
            }
        }
    }
}
