/*
 * Draws a bar-graph display object as filled WPF paths, one per bar, laid out as a horizontal row,
 * a vertical stack or a band following a curve. The constructor picks the layout from the parent's
 * GraphType, passes the scale "0" to "100" and default colours to base methods, then hands the
 * parent's bar count to SetBarGraphFormat. SetBarGraphFormat accepts a count only when each bar
 * gets at least 2 pixels, and then calls UpdateDisplay. UpdateDisplay rebuilds every bar, colours
 * it by comparing the data value with that bar's threshold, and raises OnGraphicPathNeedsUpdate
 * with each new Path.
 */
using DashEditor.Model.Graphics;
using DashEditor.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DashEditor.Model.DisplayObjects
{
    public class DisplayBarGraph : DisplayDrawingObject
    {
        /// <summary>
        /// Hides the base member of the same name, so only handlers attached through a
        /// DisplayBarGraph reference receive these bars; the empty default handler lets
        /// UpdateDisplay raise it with no subscribers.
        /// </summary>
        new public event OnGraphicPathNeedsToBeUpdated OnGraphicPathNeedsUpdate = (Path a) => { };

        public DisplayBarGraph(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {
            // The count starts at one bar, which fits any bar graph of 2 pixels or more;
            // SetBarGraphFormat at the end of the constructor replaces it with NbBars only when
            // that count fits the width or height.
            valueNbBars = 1;

            // A GraphType matching none of the three strings leaves iBarGraphType at whatever
            // value it already held.
            if ((XapParent as GalvozaBarGraph).GraphType == "Vertical") //see ScreenCanvasTypes.cs => GraphType and Difference between Horizontal jauge and horizontal bargraph are notthe same which explain the inverted signs 
            {
                iBarGraphType = eGraphType.ENUM_JAUGETYPE_CONTINUOUS;
            }
            if ((XapParent as GalvozaBarGraph).GraphType == "Horizontal")
            {
                iBarGraphType = eGraphType.ENUM_JAUGETYPE_DISCRETE;
            }
            if ((XapParent as GalvozaBarGraph).GraphType == "Curve")
            {
                iBarGraphType = eGraphType.ENUM_BARTYPE_CURVE;
            }

            SetGraphScale("0", "100");
            SetColor(Colors.DimGray, Colors.Green, Colors.Yellow, Colors.Orange, Colors.OrangeRed, Colors.Red, obj);
            // SetBarGraphFormat calls UpdateDisplay only when the parent's NbBars passes its
            // checks; otherwise the single bar set above is kept.
            SetBarGraphFormat((XapParent as GalvozaBarGraph).NbBars);
        }

        public void SetBarGraphFormat(int iNbBars)
        {
            int _barLenght = 0;
            if (XapParent.GetType() == typeof(GalvozaBarGraph))
            {
                switch (iBarGraphType)
                {
                    case eGraphType.ENUM_JAUGETYPE_DISCRETE:
                    case eGraphType.ENUM_BARTYPE_CURVE:
                        _barLenght = Width;
                        break;
                    case eGraphType.ENUM_JAUGETYPE_CONTINUOUS:
                        _barLenght = Height;
                        break;
                }
                // The length is the Width for horizontal and curve graphs and the Height for
                // vertical ones, divided as integers: 50 pixels with 30 bars gives 1, so that
                // count is rejected and the previous valueNbBars and drawing stay. Counts of 0 or
                // above 30 are rejected too.
                if ((iNbBars > 0) && (iNbBars < 31) && ((_barLenght / iNbBars) >= 2)) // 2 pixels wide is minimum
                {
                    valueNbBars = iNbBars;
                    UpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Bar lengths are integer divisions, so any remainder of the extent is left undrawn. Bar
        /// k, counting from 0, is lit when the data value exceeds valueMin plus k increments; the
        /// others take the parent's background colour.
        /// </summary>
        public override void UpdateDisplay()
        {
            double _pathLocationX = 0;
            double _pathLocationY_CurveDown = 0;
            double _pathLocationY_CurveUp = 0;
            double _pathLocationY_CurveDown2 = 0;
            double _pathLocationY_CurveUp2 = 0;
            int _barLenght = 0;
            int _barMaxValue = 0;
            int _barMaxHeight = 0;


            switch (iBarGraphType)
            {
                case eGraphType.ENUM_BARTYPE_CURVE:
                    _barLenght = Width / valueNbBars;
                    _barMaxValue = Width + _barLenght; // a curve is equivalent to bars with half a bar at each edges
                    _barMaxHeight = Height;
                    break;
                case eGraphType.ENUM_JAUGETYPE_DISCRETE:
                    _barLenght = Width / valueNbBars;
                    _barMaxValue = Width;
                    _barMaxHeight = Height;
                    break;
                case eGraphType.ENUM_JAUGETYPE_CONTINUOUS:
                    _barLenght = Height / valueNbBars;
                    _barMaxValue = Height;
                    _barMaxHeight = Width;
                    break;
            }

            // With a scale of 0 to 100 and 4 bars the thresholds are 0, 25, 50 and 75, so a data
            // value of 60 lights the first three bars.
            double _value = valueMin;
            double _valueIncrement = (valueMax - valueMin) / valueNbBars;

            _pathLocationX = (iBarGraphType == eGraphType.ENUM_BARTYPE_CURVE) ? 2 * _barLenght : _barLenght;
            // Horizontal example: Width 100 and 4 bars give a length of 25 and right edges at 25,
            // 50, 75 and 100, each bar spanning X-24 to X, so neighbours are one unit apart. The
            // curve starts at two lengths and stops at Width plus one length, which also gives 4
            // steps. A zero length stops the loop at once.
            for (; _pathLocationX <= _barMaxValue && _barLenght > 0; _pathLocationX = _pathLocationX + _barLenght)
            {
                switch (iBarGraphType)
                {
                    case eGraphType.ENUM_BARTYPE_CURVE:
                        // The outer edge is Height*(1-sin(acos(t))) with t=(X-Width)/Width and the
                        // inner edge uses Height/1.5, so at X=Width the band spans y=0 to
                        // y=Height/3. The heights taken at X and X minus one length are drawn one
                        // length further left.
                        _pathLocationY_CurveDown = -1 * Height * Math.Sin(Math.Acos((_pathLocationX - Width) / Width)) + Height;
                        _pathLocationY_CurveDown2 = -1 * (Height / 1.5) * Math.Sin(Math.Acos((_pathLocationX - Width) / Width)) + Height / 1.0;
                        _pathLocationY_CurveUp = -1 * Height * Math.Sin(Math.Acos((_pathLocationX - _barLenght - Width) / Width)) + Height;
                        _pathLocationY_CurveUp2 = -1 * (Height / 1.5) * Math.Sin(Math.Acos((_pathLocationX - _barLenght - Width) / Width)) + Height / 1.0;
                        break;
                    case eGraphType.ENUM_JAUGETYPE_DISCRETE:
                        _pathLocationY_CurveDown = 0;
                        _pathLocationY_CurveDown2 = Height;
                        break;
                    case eGraphType.ENUM_JAUGETYPE_CONTINUOUS:
                        _pathLocationY_CurveDown = 0;
                        _pathLocationY_CurveDown2 = Width;
                        break;
                }

                if ((_pathLocationY_CurveDown2 <= _barMaxHeight) && (_pathLocationX >= 0))
                {
                    _point_collection = new PointCollection();
                    _path_figure = new PathFigure();
                    _path_geometry = new PathGeometry();
                    _path = new Path();

                    switch (iBarGraphType)
                    {
                        case eGraphType.ENUM_BARTYPE_CURVE:
                            _point_collection.Add(new System.Windows.Point(_pathLocationX - _barLenght, _pathLocationY_CurveDown));
                            _point_collection.Add(new System.Windows.Point(_pathLocationX - 2 * _barLenght + 1, _pathLocationY_CurveUp));
                            _point_collection.Add(new System.Windows.Point(_pathLocationX - 2 * _barLenght + 1, _pathLocationY_CurveUp2));
                            _point_collection.Add(new System.Windows.Point(_pathLocationX - _barLenght, _pathLocationY_CurveDown2));
                            break;
                        case eGraphType.ENUM_JAUGETYPE_DISCRETE:
                            _point_collection.Add(new System.Windows.Point(_pathLocationX, _pathLocationY_CurveDown));
                            _point_collection.Add(new System.Windows.Point(_pathLocationX - _barLenght + 1, _pathLocationY_CurveDown));
                            _point_collection.Add(new System.Windows.Point(_pathLocationX - _barLenght + 1, _pathLocationY_CurveDown2));
                            _point_collection.Add(new System.Windows.Point(_pathLocationX, _pathLocationY_CurveDown2));
                            break;
                        case eGraphType.ENUM_JAUGETYPE_CONTINUOUS:
                            // Vertical bars cross the full Width and stack from the bottom: with
                            // Height 100 and 4 bars the first covers y=75 to y=99.
                            _point_collection.Add(new System.Windows.Point(_pathLocationY_CurveDown, -_pathLocationX + Height));
                            _point_collection.Add(new System.Windows.Point(_pathLocationY_CurveDown, -_pathLocationX + _barLenght - 1 + Height));
                            _point_collection.Add(new System.Windows.Point(_pathLocationY_CurveDown2, -_pathLocationX + _barLenght - 1 + Height));
                            _point_collection.Add(new System.Windows.Point(_pathLocationY_CurveDown2, -_pathLocationX + Height));
                            break;
                    }

                    _path_figure.StartPoint = _point_collection[0];

                    // A line segment goes to every point, the start point included, so the figure
                    // holds four corners and its Fill covers them as a closed shape.
                    for (int i = 0; i < _point_collection.Count; i++)
                    {
                        _path_figure.Segments.Add(new LineSegment(_point_collection[i], true));
                    }

                    _path_geometry.Figures.Add(_path_figure);

                    // Both branches end by filling from _color, so a lit bar takes whatever _color
                    // holds after UpdateColors; an unlit bar reads BG as 0xAARRGGBB, alpha in the
                    // top byte, then red, green and blue.
                    if (valueXapData > _value)
                    {
                        UpdateColors();
                    }
                    else
                    {
                        _color.R = (byte)((XapParent.BG & 0xFF0000) >> 16);
                        _color.G = (byte)((XapParent.BG & 0x00FF00) >> 8);
                        _color.B = (byte)((XapParent.BG & 0x0000FF));
                        _color.A = (byte)((XapParent.BG & 0xFF000000) >> 24);
                        _path.StrokeThickness = 0;
                        _path.Fill = new SolidColorBrush(_color);



                    }
                    _path.StrokeThickness = 0;
                    _path.Fill = new SolidColorBrush(_color);
                    _path.Data = _path_geometry;
                    OnGraphicPathNeedsUpdate(_path);
                }
                // The threshold advances for every position, drawn or not, so it stays in step
                // with the bar index.
                _value += _valueIncrement;
            }
        }
    }
}
