/*
 * Declares the delegate signatures display objects use to signal path updates, resizes, composite
 * moves, image or mask changes and label size changes. It also declares arcStruct, a point
 * collection with a line count, a float and two coordinate pairs.
 */
using DashEditor.BL;
using DashEditor.Model.Graphics;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace DashEditor.Model.DisplayObjects
{
    public delegate void OnGraphicPathNeedsToBeUpdated(System.Windows.Shapes.Path PathParam);
    public delegate void OnDrawingObjectNeedsToBeResized(double XadjustParam, double YadjustParam, bool UserResizedParam);
    public delegate void OnTranslateCompositeObject(Vector vect);
    public delegate void OnDrawingObjectSetsMaskOrImage(BitmapImage ImageParam, double WidthParam, double HeightParam);
    public delegate void OnLabelSizeChangedDelegate(float Width, float Height);
    public delegate void OnLabelWidthChangedDelegate(float Width);
    /// <summary>
    /// arcStruct is a struct, so assigning it copies the fields, but the copy's poly still refers
    /// to the same PointCollection.
    /// </summary>
    public struct arcStruct
    {
        public PointCollection poly;
        public int nb_line;
        public float smin;

        public int x0;
        public int y0;
        public int x1;
        public int y1;
    }
}
