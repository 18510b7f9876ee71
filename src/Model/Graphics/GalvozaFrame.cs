/*
 * Frame widget whose ring geometry lives in four grid-editable fields, saved and notified through
 * the base SetProperty.
 */
namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Rectangular ring in BG, with rounded corners and an optional relief ring in FG.
    /// </summary>
    public class GalvozaFrame : GalvozaGraphicObject
    {
        private int _cornerRadius;
        private int _thickness = 2;
        private int _reliefPadding;
        private bool _reliefDisplay;

        public GalvozaFrame()
        {
            // The base default is 10; ZIndex 0 puts frames beneath widgets left at that default,
            // since ScreenView stacks controls by this value.
            ZIndex = 0;
        }

        public override ObjectType Type { get { return ObjectType.Frame; } }

        public int CornerRadius { get { return _cornerRadius; } set { SetProperty(ref _cornerRadius, value, "CornerRadius"); } }

        public int Thickness { get { return _thickness; } set { SetProperty(ref _thickness, value, "Thickness"); } }

        public int ReliefPadding { get { return _reliefPadding; } set { SetProperty(ref _reliefPadding, value, "ReliefPadding"); } }

        /// <summary>
        /// ReliefDisplay starts false, so a new frame shows only the BG ring.
        /// </summary>
        public bool ReliefDisplay { get { return _reliefDisplay; } set { SetProperty(ref _reliefDisplay, value, "ReliefDisplay"); } }
    }
}
