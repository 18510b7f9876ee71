/*
 * Arc widget with angle, bar and style fields, each set through SetProperty so listeners hear only
 * actual changes.
 */
namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Arc from Angle1 to Angle2 (degrees), continuous or made of NbBars bars.
    /// </summary>
    public class GalvozaGauge : GalvozaGraphicObject
    {
        private int _angle1 = 0;
        /// <summary>
        /// With Angle1 at 0 and Angle2 at 270, a new gauge spans 270 degrees.
        /// </summary>
        private int _angle2 = 270;
        private int _thickness = 10;
        private int _nbBars = 10;
        private bool _direction;
        private bool _continuousGraph;
        private bool _solidColor;
        private int _sourceTable;

        public GalvozaGauge()
        {
            // Drops the base ZIndex of 10 to 0, so by default the arc is stacked under the other
            // widgets ScreenView places.
            ZIndex = 0;
        }

        public override ObjectType Type { get { return ObjectType.Gauge; } }

        public int Angle1 { get { return _angle1; } set { SetProperty(ref _angle1, value, "Angle1"); } }

        public int Angle2 { get { return _angle2; } set { SetProperty(ref _angle2, value, "Angle2"); } }

        public int Thickness { get { return _thickness; } set { SetProperty(ref _thickness, value, "Thickness"); } }

        /// <summary>
        /// Bar count of the segmented arc, 10 by default; with ContinuousGraph set, the arc is
        /// drawn whole instead of as bars.
        /// </summary>
        public int NbBars { get { return _nbBars; } set { SetProperty(ref _nbBars, value, "NbBars"); } }

        public bool Direction { get { return _direction; } set { SetProperty(ref _direction, value, "Direction"); } }

        public bool ContinuousGraph { get { return _continuousGraph; } set { SetProperty(ref _continuousGraph, value, "ContinuousGraph"); } }

        public bool SolidColor { get { return _solidColor; } set { SetProperty(ref _solidColor, value, "SolidColor"); } }

        public int SourceTable { get { return _sourceTable; } set { SetProperty(ref _sourceTable, value, "SourceTable"); } }
    }
}
