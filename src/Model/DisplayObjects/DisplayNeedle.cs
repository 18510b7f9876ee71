/*
 * Draws a dial gauge needle for a GalvozaNeedle item as WPF paths. The constructor copies the
 * needle's angles, sizes and direction, records the starting size, then calls UpdateDisplay, which
 * picks the fill color from the current value's threshold band and runs DrawSizes. DrawSizes
 * builds a background ring path and raises OnGraphicPathNeedsUpdate with it. It then builds the
 * needle, plus an optional filled arc up to the needle, in a new _path and raises the same event
 * again. It finally raises OnDrawingObjectNeedsResize when the drawn extent differs from the one
 * last recorded in oldXmax and oldYmax.
 */
using System;
using System.Windows.Media;
using System.Windows.Shapes;
using DashEditor.Views;
using System.Windows;
using Xceed.Wpf.Toolkit;
using DashEditor.Model.Graphics;


namespace DashEditor.Model.DisplayObjects
{
    public class DisplayNeedle : DisplayDrawingObject
	{

        /// <summary>
        /// Both events start with an empty handler, so DrawSizes can raise them with no subscriber
        /// and no null check.
        /// </summary>
        public event OnGraphicPathNeedsToBeUpdated OnGraphicPathNeedsUpdate = delegate { };

        public event OnDrawingObjectNeedsToBeResized OnDrawingObjectNeedsResize = delegate { };




		public DisplayNeedle(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
		{

            // The gauge settings are copied once here. Later changes to the GalvozaNeedle are not seen
            // until a new DisplayNeedle is built.
            iStrokeThicknessX = (XapParent as GalvozaNeedle).GaugeWeight;
            iMarge = (XapParent as GalvozaNeedle).GaugePadding;
            angleMin = (XapParent as GalvozaNeedle).Angle1;
            angleMax = (XapParent as GalvozaNeedle).Angle2;

            iEpaisseurH = (XapParent as GalvozaNeedle).NeedleAxeH;
            iEpaisseurW = (XapParent as GalvozaNeedle).NeedleAxeW;
            // With Direction true (bTrigo), the needle moves counter-clockwise from angleMin as
            // the value grows; with false, it starts at angleMax and moves the other way.
            if ((XapParent as GalvozaNeedle).Direction) bTrigo = true;
            else bTrigo = false;
            // This is only ever set to true here; when GaugeDisplay is false the field keeps
            // whatever value it already had.
            if ((XapParent as GalvozaNeedle).GaugeDisplay) bDisplayInternalJauge = true;


            // oldXmax and oldYmax start at the item size, so the first DrawSizes raises a resize
            // only if the drawn extent differs from it.
            oldXmax = Width;
            oldYmax = Height;

            oldWidth = Width;
            oldHeight = Height;
            // Width / 2 is integer division on int values, so a width of 101 gives a radius of 50
            // and a center offset of 50.
            radiusX = Width / 2;
            radiusY = Height / 2;

            iCenterX = PosX + Width / 2;
            iCenterY = PosY + Height / 2;

            // Drawing runs with the fields copied above before SetJaugeFormat receives the same
            // settings as current-culture strings.
            this.UpdateDisplay();

            this.SetJaugeFormat(angleMin.ToString(), angleMax.ToString(), this.iEpaisseurW.ToString(), this.iEpaisseurH.ToString(), this.bTrigo, this.iStrokeThicknessX.ToString(), this.bDisplayInternalJauge, "");
		}


        #region Public methods


        /// <summary>
        /// Update Display of graphic item
        /// </summary>
        public override void UpdateDisplay()
        {

            // The ref argument writes straight into the _color field. DrawSizes then creates a new
            // _path and colors it again, so the fill set on the next lines lands on the path that
            // existed before this call.
            this.ApplyColors(ref this._color);



            this._path.StrokeThickness = 0;
            this._path.Fill = new SolidColorBrush(this._color);

            this.DrawSizes();

            
        }

        #endregion




        #region Private methods


        /// <summary>
        /// Picks the needle color by testing valueXapData against XapData's four thresholds in
        /// ascending order, and the first test that holds wins. A value at or above ALHVal, or NaN,
        /// falls through to AH. With ALVal 10, WLVal 20, WHVal 80 and ALHVal 90, a value of 50
        /// takes N and 15 takes WL. Each color is read as 0xRRGGBB with the top byte ignored and
        /// alpha forced to 255, so 0x00FF8000 gives R 255, G 128, B 0.
        /// </summary>
        private void ApplyColors(ref Color _color)
        {
            //Application des couleurs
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
        }
        /// <summary>
        /// Rebuilds all geometry from the saved size. Angles are in degrees, counter-clockwise from
        /// the positive X axis, with Y negated because screen Y grows downward. A point at angle a
        /// on a curve of diameter d is ((d cos a + W) / 2, (-d sin a + H) / 2), so it lies d/2 from
        /// the center (W/2, H/2). Xmin to Ymax gather the extent used by the resize check at the
        /// end.
        /// </summary>
        private void DrawSizes()
        {
            double dX, dY, dXmin, dYmin, dXmax, dYmax, dXaxe, dYaxe;
            double dAngleNeedle;
            double Xmin = 1000;
            double Ymin = 1000;
            double Xmax = 0;
            double Ymax = 0;

            PointCollection _point_collection_bg = new PointCollection();
            PathFigure _path_figure_bg = new PathFigure();
            PathGeometry _path_geometry_bg = new PathGeometry();
            Path _path_bg = new Path();

            // Outer edge of the ring, one point per degree from angleMin up to angleMax on the
            // full W by H ellipse. With W = H = 100, angle 0 maps to (100, 50) and angle 90 maps
            // to (50, 0). The 360 test stops the walk after one full turn when the angles span
            // more.
            for (dYmin = this.angleMin; dYmin <= this.angleMax; dYmin++)
            {

                if (dYmin <= this.angleMax && (dYmin - this.angleMin) <= 360)
                {
                    dX = 1 * (this.oldWidth * Math.Cos((Math.PI * dYmin) / 180));
                    dY = -1 * (this.oldHeight * Math.Sin((Math.PI * dYmin) / 180));
                    dX = dX + this.oldWidth;
                    dY = dY + this.oldHeight;
                    dX = dX / 2;
                    dY = dY / 2;


                    if (dX < Xmin) Xmin = dX;
                    if (dX > Xmax) Xmax = dX;
                    if (dY < Ymin) Ymin = dY;
                    if (dY > Ymax) Ymax = dY;

                    _point_collection_bg.Add(new Point(dX, dY));
                }

            }

            // Inner edge, walked back from angleMax to angleMin so the two arcs join into one
            // outline. Its diameter is W - 2*stroke + 2*margin: with W 100, stroke 10 and margin 2
            // it is 84, so angle 0 lands at (92, 50).
            for (dYmax = this.angleMax; dYmax >= this.angleMin; dYmax--)
            {

                if (dYmax >= this.angleMin && (this.angleMax - dYmax) <= 360)
                {
                    dX = 1 * (((this.oldWidth - this.iStrokeThicknessX * 2) + (this.iMarge * 2)) * Math.Cos((Math.PI * dYmax) / 180));
                    dY = -1 * (((this.oldHeight - this.iStrokeThicknessX * 2) + (this.iMarge * 2)) * Math.Sin((Math.PI * dYmax) / 180));
                    dX = dX + this.oldWidth;
                    dY = dY + this.oldHeight;
                    dX = dX / 2;
                    dY = dY / 2;


                    if (dX < Xmin) Xmin = dX;
                    if (dX > Xmax) Xmax = dX;
                    if (dY < Ymin) Ymin = dY;
                    if (dY > Ymax) Ymax = dY;


                    _point_collection_bg.Add(new Point(dX, dY));
                }

            }


            //Pour fermer la forme à l'arrivée, il faut copier le premier point à la fin du tableau
            if (_point_collection_bg.Count >= 4)
            {

                // With angleMin equal to angleMax only two points exist and the figure stays
                // empty. Otherwise the first point is repeated at the end to close the ring. Every
                // point, the first included, becomes a line segment from StartPoint, so the first
                // segment has zero length.
                _point_collection_bg.Add(new Point(_point_collection_bg[0].X, _point_collection_bg[0].Y));
                _path_figure_bg.StartPoint = _point_collection_bg[0];
                for (int i = 0; i < _point_collection_bg.Count; i++)
                {
                    _path_figure_bg.Segments.Add(new LineSegment(_point_collection_bg[i], true));
                }
            }

            _path_geometry_bg.Figures.Add(_path_figure_bg);
            _path_bg.Data = _path_geometry_bg;

            // Unlike the needle color, the background takes its alpha from the top byte of BG:
            // 0x80FF0000 gives A 128, R 255, G 0, B 0.
            Color bgColor = new Color();
            bgColor.R = (byte)((this.XapParent.BG & 0x00FF0000) >> 16);
            bgColor.G = (byte)((this.XapParent.BG & 0x0000FF00) >> 8);
            bgColor.B = (byte)(this.XapParent.BG & 0x000000FF);
            bgColor.A = (byte)((this.XapParent.BG & 0xFF000000) >> 24);

            _path_bg.StrokeThickness = 0;
            _path_bg.Fill = new SolidColorBrush(bgColor);

            // The ring path is handed to subscribers here and is not stored in any field.
            OnGraphicPathNeedsUpdate(_path_bg);


            //Calcul de l'angle de l'aiguille

            double dValuePerDegree = (this.valueMax - this.valueMin) / (this.angleMax - this.angleMin);
            // dValuePerDegree is value units per degree. It is negative in the clockwise direction, so the
            // needle starts from angleMax and moves down. For example, with min 0, max 100, angles
            // 0 to 180 and value 25, the counter-clockwise needle points at 45 degrees and the
            // clockwise one at 135 degrees. Equal angles, or equal min and max, give an infinite
            // or NaN angle.
            if (this.bTrigo == false) dValuePerDegree = (this.valueMax - this.valueMin) / (this.angleMin - this.angleMax);

            dAngleNeedle = (this.valueXapData - this.valueMin) / dValuePerDegree + this.angleMin;

            if (this.bTrigo == false) dAngleNeedle = (this.valueXapData - this.valueMin) / dValuePerDegree + this.angleMax;



            // The needle tip sits half of min(W, H) - 2*stroke from the center, so a non-square
            // item sizes the needle by its smaller side. With W = H = 100, stroke 10 and a needle
            // angle of 90, the tip is at (50, 10).
            dX = 1 * (((Math.Min(this.oldWidth, this.oldHeight) - this.iStrokeThicknessX * 2)) * Math.Cos((Math.PI * dAngleNeedle) / 180));
            dY = -1 * (((Math.Min(this.oldWidth, this.oldHeight) - this.iStrokeThicknessX * 2)) * Math.Sin((Math.PI * dAngleNeedle) / 180));

            // The two side points lie at right angles to the needle, each iEpaisseurW from the
            // center; with iEpaisseurW 3 and a needle at 90 they sit at (53, 50) and (47, 50).
            dXmin = 1 * ((this.iEpaisseurW * 2) * Math.Cos((Math.PI * (dAngleNeedle - 90)) / 180));
            dYmin = -1 * ((this.iEpaisseurW * 2) * Math.Sin((Math.PI * (dAngleNeedle - 90)) / 180));

            dXmax = 1 * ((this.iEpaisseurW * 2) * Math.Cos((Math.PI * (dAngleNeedle + 90)) / 180));
            dYmax = -1 * ((this.iEpaisseurW * 2) * Math.Sin((Math.PI * (dAngleNeedle + 90)) / 180));


            // The tail point lies behind the center, iEpaisseurH away; with 5 and a needle at 90
            // it lands at (50, 55).
            dXaxe = 1 * ((this.iEpaisseurH * 2) * Math.Cos((Math.PI * (dAngleNeedle + 180)) / 180));
            dYaxe = -1 * ((this.iEpaisseurH * 2) * Math.Sin((Math.PI * (dAngleNeedle + 180)) / 180));

            dX = dX + this.oldWidth;
            dY = dY + this.oldHeight;
            dXmin = dXmin + this.oldWidth;
            dYmin = dYmin + this.oldHeight;
            dXmax = dXmax + this.oldWidth;
            dYmax = dYmax + this.oldHeight;
            dXaxe = dXaxe + this.oldWidth;
            dYaxe = dYaxe + this.oldHeight;
            dX = dX / 2;
            dY = dY / 2;
            dXmin = dXmin / 2;
            dYmin = dYmin / 2;
            dXmax = dXmax / 2;
            dYmax = dYmax / 2;
            dXaxe = dXaxe / 2;
            dYaxe = dYaxe / 2;


            // Of the needle points, only the base and tail extend the bounds; the tip is not
            // checked.
            if (dXaxe < Xmin) Xmin = dXaxe;
            if (dXaxe > Xmax) Xmax = dXaxe;
            if (dYaxe < Ymin) Ymin = dYaxe;
            if (dYaxe > Ymax) Ymax = dYaxe;

            if (dXmax < Xmin) Xmin = dXmax;
            if (dXmax > Xmax) Xmax = dXmax;
            if (dYmax < Ymin) Ymin = dYmax;
            if (dYmax > Ymax) Ymax = dYmax;

            if (dXmin < Xmin) Xmin = dXmin;
            if (dXmin > Xmax) Xmax = dXmin;
            if (dYmin < Ymin) Ymin = dYmin;
            if (dYmin > Ymax) Ymax = dYmin;




            // Fresh objects replace _path and its geometry on every call, so a path reference
            // taken earlier no longer changes.
            _point_collection = new PointCollection();
            _path_figure = new PathFigure();
            _path_geometry = new PathGeometry();
            _path = new Path();

            // Tip, side, tail and other side, in that order, make a four-sided shape. The figure
            // is not closed explicitly, but with a fill and no stroke it is filled as if closed.
            _point_collection.Add(new Point(dX, dY));
            _point_collection.Add(new Point(dXmin, dYmin));
            _point_collection.Add(new Point(dXaxe, dYaxe));
            _point_collection.Add(new Point(dXmax, dYmax));


            _path_figure.StartPoint = _point_collection[0];
            for (int i = 0; i < _point_collection.Count; i++)
            {
                _path_figure.Segments.Add(new LineSegment(_point_collection[i], true));
            }
            _path_geometry.Figures.Add(_path_figure);


            // This optional arc runs from the start angle to the needle and is drawn as a second
            // figure of the same geometry, so it shares the needle color. It needs a positive
            // stroke and a margin below the stroke, which keeps its inner edge inside the outer
            // one.
            if (this.bDisplayInternalJauge && this.iStrokeThicknessX > 0 && this.iMarge < this.iStrokeThicknessX)
            {
                _point_collection = new PointCollection();
                _path_figure = new PathFigure();

                if (this.bTrigo == true)
                {
                    // Counter-clockwise: the outer edge runs from angleMin up to the needle. With
                    // angles 0 to 180 and the needle at 45, this draws 0 to 45 and leaves dYmin at
                    // 46.
                    for (dYmin = angleMin; dYmin <= angleMax && (dYmin - angleMin) <= 360 && dYmin <= dAngleNeedle; dYmin++)
                    {
                        dX = 1 * (oldWidth * Math.Cos((Math.PI * dYmin) / 180));
                        dY = -1 * (oldHeight * Math.Sin((Math.PI * dYmin) / 180));
                        dX = dX + oldWidth;
                        dY = dY + oldHeight;
                        dX = dX / 2;
                        dY = dY / 2;
                        _point_collection.Add(new Point(dX, dY));
                    }

                    // This returns dYmin to 45 in that example, so the inner edge starts at the
                    // last outer angle and walks back down to angleMin.
                    dYmin--; // on recule d'un cran pour le premier point de l'arc


                    for (dYmax = dYmin; dYmax >= this.angleMin && (angleMax - dYmax) <= 360; dYmax--)
                    {
                        dX = 1 * ((oldWidth - iStrokeThicknessX * 2 + iMarge * 2) * Math.Cos((Math.PI * dYmax) / 180));
                        dY = -1 * ((oldHeight - iStrokeThicknessX * 2 + iMarge * 2) * Math.Sin((Math.PI * dYmax) / 180));
                        dX = dX + oldWidth;
                        dY = dY + oldHeight;
                        dX = dX / 2;
                        dY = dY / 2;
                        _point_collection.Add(new Point(dX, dY));
                    }
                }
                else
                {
                    // Clockwise: the outer edge runs from angleMax down to the needle; with the
                    // needle at 135 it draws 180 to 135 and leaves dYmax at 134.
                    for (dYmax = angleMax; dYmax >= angleMin && (angleMax - dYmax) <= 360 && dYmax >= dAngleNeedle; dYmax--)
                    {
                        dX = 1 * (oldWidth * Math.Cos((Math.PI * dYmax) / 180));
                        dY = -1 * (oldHeight * Math.Sin((Math.PI * dYmax) / 180));
                        dX = dX + oldWidth;
                        dY = dY + oldHeight;
                        dX = dX / 2;
                        dY = dY / 2;
                        _point_collection.Add(new Point(dX, dY));
                    }

                    // This returns dYmax to 135, so the inner edge runs from there back up to
                    // angleMax.
                    dYmax++; // on recule d'un cran pour le premier point de l'arc


                    for (dYmin = dYmax; dYmin <= this.angleMax && (dYmin - this.angleMin) <= 360; dYmin++)
                    {
                        dX = 1 * ((oldWidth - iStrokeThicknessX * 2 + iMarge * 2) * Math.Cos((Math.PI * dYmin) / 180));
                        dY = -1 * ((oldHeight - iStrokeThicknessX * 2 + iMarge * 2) * Math.Sin((Math.PI * dYmin) / 180));
                        dX = dX + oldWidth;
                        dY = dY + oldHeight;
                        dX = dX / 2;
                        dY = dY / 2;
                        _point_collection.Add(new Point(dX, dY));
                    }
                }


                //Pour fermer la forme à l'arrivée, il faut copier le premier point à la fin du tableau
                if (_point_collection.Count >= 4)
                {
                    // A needle at or below angleMin, or at or above angleMax when clockwise,
                    // yields at most two points, so no arc figure is added.
                    _point_collection.Add(new Point(_point_collection[0].X, _point_collection[0].Y));
                    _path_figure.StartPoint = _point_collection[0];
                    for (int i = 0; i < _point_collection.Count; i++)
                    {
                        _path_figure.Segments.Add(new LineSegment(_point_collection[i], true));
                    }
                    _path_geometry.Figures.Add(_path_figure);
                }

            }



            _path.Data = _path_geometry;


            //Application de la couleur
            ApplyColors(ref this._color);


            // The color is computed again just above because _path was replaced by a new Path
            // earlier in this method.
            this._path.StrokeThickness = 0;
            this._path.Fill = new SolidColorBrush(this._color);

            OnGraphicPathNeedsUpdate(this._path);




            // Only the maximum extents are compared, with exact equality, and a change in either
            // raises one resize event with the new Xmax and Ymax. With W = H = 100 and angles 90
            // to 180, no ring point reaches X 100, so Xmax ends below the old 100 and the event
            // fires.
            bool bResized = false;

            if (Xmax != oldXmax)
            {
                oldXmax = Xmax;
                bResized = true;
            }

            if (Ymax != oldYmax)
            {
                oldYmax = Ymax;
                bResized = true;
            }


            if (bResized)
                OnDrawingObjectNeedsResize(Xmax, Ymax, false);

                              
        }

        #endregion
    }


}
