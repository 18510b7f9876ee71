/*
 * Progress bar widget with orientation, direction, colour style and source table, each saved and
 * notified through SetProperty.
 */
namespace DashEditor.Model.Graphics
{
    public class GalvozaProgressBar : GalvozaGraphicObject
    {
        private bool _solidColor;
        private bool _direction;
        /// <summary>
        /// Horizontal by default; the other booleans start false and SourceTable starts at 0.
        /// </summary>
        private bool _horizontal = true;
        private int _sourceTable;

        public override ObjectType Type { get { return ObjectType.ProgressBar; } }

        public bool SolidColor { get { return _solidColor; } set { SetProperty(ref _solidColor, value, "SolidColor"); } }

        public bool Direction { get { return _direction; } set { SetProperty(ref _direction, value, "Direction"); } }

        public bool Horizontal { get { return _horizontal; } set { SetProperty(ref _horizontal, value, "Horizontal"); } }

        public int SourceTable { get { return _sourceTable; } set { SetProperty(ref _sourceTable, value, "SourceTable"); } }
    }
}
