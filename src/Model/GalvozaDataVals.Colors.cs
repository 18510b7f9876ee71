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
        public Color BGColor { get { return ToColor(BG); } set { BG = ToArgb(value); } }
        [XmlIgnore]
        public Color ALColor { get { return ToColor(AL); } set { AL = ToArgb(value); } }
        [XmlIgnore]
        public Color WLColor { get { return ToColor(WL); } set { WL = ToArgb(value); } }
        [XmlIgnore]
        public Color NColor { get { return ToColor(N); } set { N = ToArgb(value); } }
        [XmlIgnore]
        public Color WHColor { get { return ToColor(WH); } set { WH = ToArgb(value); } }
        [XmlIgnore]
        public Color AHColor { get { return ToColor(AH); } set { AH = ToArgb(value); } }

        private static Color ToColor(int argbParam)
        {
            return Color.FromArgb((byte)(argbParam >> 24), (byte)(argbParam >> 16), (byte)(argbParam >> 8), (byte)argbParam);
        }

        private static int ToArgb(Color colorParam)
        {
            return (colorParam.A << 24) | (colorParam.R << 16) | (colorParam.G << 8) | colorParam.B;
        }
    }
}
