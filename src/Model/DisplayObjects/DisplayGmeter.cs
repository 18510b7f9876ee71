/*
 * Draws a crosshair with a value dot, as three paths raised through onGraphicPathNeedsUpdate in
 * order. The first two are a horizontal and a vertical line crossing at the box center in the
 * background color, and the third is a dot in the foreground color. Coordinates are relative to
 * the object's own box, from 0 to Width and Height. The dot's position comes from valueXapData
 * scaled against XapData.Max.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DashEditor.Views;
using DashEditor.Model.Graphics;

namespace DashEditor.Model.DisplayObjects
{
    /// <summary>
    /// Utilisé pour l'affichage des Gmètres dans le mode SCREEN de Dash Editor.
    /// </summary>
    public class DisplayGmeter : DisplayDrawingObject
    {
        #region Events
        public event OnGraphicPathNeedsToBeUpdated onGraphicPathNeedsUpdate = delegate (Path a) { };
        #endregion

        #region Constructor and methods
        /// <summary>
        /// Constructeur de l'affichage du gmètre.
        /// </summary>
        /// <param name="_screenParam">Paramètres de l'écran</param>
        /// <param name="obj">Objet du gmètre.</param>
        public DisplayGmeter(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {
            // Both radii come from Width, so Height does not affect them.
            radiusX = Width / 2;
            radiusY = Width / 2;
        }

        /// <summary>
        /// Met a jour le dessin en fonction de la valeur arrivée par le port série.
        /// </summary>
        public override void UpdateDisplay()
        {
            _point_collection = new PointCollection();
            _path_figure = new PathFigure();
            _path_geometry = new PathGeometry();
            _path = new Path();
            Color bgColor = new Color();

            // BG and FG are packed 0xAARRGGBB values. Each channel, alpha included, is masked and
            // shifted out, so a zero top byte gives a transparent color.
            bgColor.R = (byte)((XapParent.BG & 0xFF0000) >> 16);
            bgColor.G = (byte)((XapParent.BG & 0xFF00) >> 8);
            bgColor.B = (byte)((XapParent.BG) & 0xFF);
            bgColor.A = (byte)((XapParent.BG & 0xFF000000) >> 24);

            Color fgColor = new Color();


            fgColor.R = (byte)((XapParent.FG & 0xFF0000) >> 16);
            fgColor.G = (byte)((XapParent.FG & 0xFF00) >> 8);
            fgColor.B = (byte)((XapParent.FG) & 0xFF);
            fgColor.A = (byte)((XapParent.FG & 0xFF000000) >> 24);

            // The horizontal line runs across the middle of the box; its stroke width is Width /
            // 50.
            _point_collection.Add(new Point(0, Height/2));
            _point_collection.Add(new Point(Width, Height/2));
            _path_figure.StartPoint = _point_collection[0];

            for (int i = 0; i < _point_collection.Count; i++)
            {
                _path_figure.Segments.Add(new LineSegment(_point_collection[i], true));
            }

            _path_geometry.Figures.Add(_path_figure);
            _path.StrokeThickness = Width / 50;
            _path.Stroke = new SolidColorBrush(bgColor);
            _path.Data = _path_geometry;
            onGraphicPathNeedsUpdate(_path);

            _point_collection = new PointCollection();
            _path_figure = new PathFigure();
            _path_geometry = new PathGeometry();
            _path = new Path();
            _point_collection.Add(new Point(Width/2, 0));
            _point_collection.Add(new Point(Width/2, Height));
            _path_figure.StartPoint = _point_collection[0];

            for (int i = 0; i < _point_collection.Count; i++)
            {
                _path_figure.Segments.Add(new LineSegment(_point_collection[i], true));
            }

            _path_geometry.Figures.Add(_path_figure);
            _path.StrokeThickness = Width / 50;
            _path.Stroke = new SolidColorBrush(bgColor);
            _path.Data = _path_geometry;
            onGraphicPathNeedsUpdate(_path);

            _path = new Path();
            EllipseGeometry _elipse;

            // X and Y use the same formula, so the dot moves along the diagonal. With Width 100,
            // Max 10 and a value of 5 it sits at (50, 50), and at Max it reaches (Width, Width).
            double _valuePosX = (valueXapData * Width) / XapData.Max;
            double _valuePosY = (valueXapData * Width) / XapData.Max;

            // The radius is a tenth of Width on both axes, which makes a circle.
            _elipse = new EllipseGeometry(new Point(_valuePosX, _valuePosY), Width / 10, Width / 10);

            _path.Data = _elipse;
            _path.Fill = new SolidColorBrush(fgColor);
            onGraphicPathNeedsUpdate(_path);
        }
        #endregion
    }
}
