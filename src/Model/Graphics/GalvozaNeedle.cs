/*
 * Needle widget with sweep angles, inner gauge fields, needle axe size and direction, all saved
 * and notified through SetProperty.
 */
namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Needle turning from Angle1 to Angle2 (degrees), with an optional inner gauge (GaugeDisplay).
    /// </summary>
    public class GalvozaNeedle : GalvozaGraphicObject
    {
        private int _angle1 = 0;
        /// <summary>
        /// The default sweep runs from 0 to 270, that is 270 degrees.
        /// </summary>
        private int _angle2 = 270;
        private int _gaugeWeight;
        private int _gaugePadding;
        /// <summary>
        /// Needle axe size defaults to 3 by 10.
        /// </summary>
        private int _needleAxeW = 3;
        private int _needleAxeH = 10;
        private bool _direction;
        /// <summary>
        /// GaugeDisplay starts false; GaugeWeight and GaugePadding, both 0 by default, are the
        /// inner gauge's settings.
        /// </summary>
        private bool _gaugeDisplay;
        private int _sourceTable;

        public GalvozaNeedle()
        {
            // ZIndex 0 instead of the base 10, so a needle sits under widgets left at the default;
            // ScreenView follows later ZIndex changes.
            ZIndex = 0;
        }

        public override ObjectType Type { get { return ObjectType.Needle; } }

        public int Angle1 { get { return _angle1; } set { SetProperty(ref _angle1, value, "Angle1"); } }

        public int Angle2 { get { return _angle2; } set { SetProperty(ref _angle2, value, "Angle2"); } }

        public int GaugeWeight { get { return _gaugeWeight; } set { SetProperty(ref _gaugeWeight, value, "GaugeWeight"); } }

        public int GaugePadding { get { return _gaugePadding; } set { SetProperty(ref _gaugePadding, value, "GaugePadding"); } }

        public int NeedleAxeW { get { return _needleAxeW; } set { SetProperty(ref _needleAxeW, value, "NeedleAxeW"); } }

        public int NeedleAxeH { get { return _needleAxeH; } set { SetProperty(ref _needleAxeH, value, "NeedleAxeH"); } }

        public bool Direction { get { return _direction; } set { SetProperty(ref _direction, value, "Direction"); } }

        public bool GaugeDisplay { get { return _gaugeDisplay; } set { SetProperty(ref _gaugeDisplay, value, "GaugeDisplay"); } }

        public int SourceTable { get { return _sourceTable; } set { SetProperty(ref _sourceTable, value, "SourceTable"); } }
    }
}
