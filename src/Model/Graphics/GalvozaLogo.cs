namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Bitmap (file name in the configuration's Logos folder).
    /// </summary>
    public class GalvozaLogo : GalvozaGraphicObject
    {
        public override ObjectType Type { get { return ObjectType.Logo; } }

        public string imageName { get; set; } = "Logo.bmp";
    }
}
