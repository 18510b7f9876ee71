using DashEditor.Model.Graphics;
using System.Windows.Media;
using System.Xml.Serialization;

namespace DashEditor.Model
{
    /// <summary>
    /// WPF colour views of the packed ARGB colours, edited in the main window's property grid.
    /// They read and write the int fields, so they are not saved themselves. This part needs WPF;
    /// the rest of the class does not.
    /// </summary>
    public partial class GalvozaDataVals
    {
        [XmlIgnore]
        public Color BGColor { get { return GalvozaGraphicObject.ToColor(BG); } set { BG = GalvozaGraphicObject.ToArgb(value); } }
        [XmlIgnore]
        public Color ALColor { get { return GalvozaGraphicObject.ToColor(AL); } set { AL = GalvozaGraphicObject.ToArgb(value); } }
        [XmlIgnore]
        public Color WLColor { get { return GalvozaGraphicObject.ToColor(WL); } set { WL = GalvozaGraphicObject.ToArgb(value); } }
        [XmlIgnore]
        public Color NColor { get { return GalvozaGraphicObject.ToColor(N); } set { N = GalvozaGraphicObject.ToArgb(value); } }
        [XmlIgnore]
        public Color WHColor { get { return GalvozaGraphicObject.ToColor(WH); } set { WH = GalvozaGraphicObject.ToArgb(value); } }
        [XmlIgnore]
        public Color AHColor { get { return GalvozaGraphicObject.ToColor(AH); } set { AH = GalvozaGraphicObject.ToArgb(value); } }
    }
}
