using DashEditor.Utils;
using DashEditor.Views;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Base of the screen widgets. Colours are packed 0xAARRGGBB ints (BG, FG); BGColor and FGColor
    /// are the property grid's view of them and are not saved. A setter raises PropertyChanged only
    /// when the value changes, which ends the write-backs of MovableObject's Width/Height handlers.
    /// </summary>
    public abstract class GalvozaGraphicObject : IGalvozaGraphicObject, INotifyPropertyChanged
    {
        private int _id;
        private ushort _posX;
        private ushort _posY;
        private ushort _width;
        private ushort _height;
        private string _data;
        private int _bg = unchecked((int)0xFF696969);
        private int _fg = unchecked((int)0xFFFFFFFF);
        private int _zIndex = 10;

        public event PropertyChangedEventHandler PropertyChanged;

        [Browsable(false)]
        public abstract ObjectType Type { get; }

        public int Id { get { return _id; } set { SetProperty(ref _id, value, "Id"); } }

        public ushort PosX { get { return _posX; } set { SetProperty(ref _posX, value, "PosX"); } }

        public ushort PosY { get { return _posY; } set { SetProperty(ref _posY, value, "PosY"); } }

        public ushort Width { get { return _width; } set { SetProperty(ref _width, value, "Width"); } }

        public ushort Height { get { return _height; } set { SetProperty(ref _height, value, "Height"); } }

        [ItemsSource(typeof(canDataItemSource))]
        public string Data { get { return _data; } set { SetProperty(ref _data, value, "Data"); } }

        [Browsable(false)]
        public int BG { get { return _bg; } set { SetProperty(ref _bg, value, "BG"); } }

        [Browsable(false)]
        public int FG { get { return _fg; } set { SetProperty(ref _fg, value, "FG"); } }

        [XmlIgnore]
        public Color BGColor { get { return ToColor(BG); } set { BG = ToArgb(value); } }

        [XmlIgnore]
        public Color FGColor { get { return ToColor(FG); } set { FG = ToArgb(value); } }

        public int ZIndex { get { return _zIndex; } set { SetProperty(ref _zIndex, value, "ZIndex"); } }

        /// <summary>
        /// The control showing this widget on its screen, set by XapObjectFactory.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public MovableObject Control { get; set; }

        /// <summary>
        /// Keeps PosX/PosY on the position the control is moved to.
        /// </summary>
        public void ConnectToMoveEvent()
        {
            Control.OnObjectTranslating += (ushort x, ushort y) => { PosX = x; PosY = y; };
        }

        protected void SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal static Color ToColor(int argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        internal static int ToArgb(Color c)
        {
            return (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
        }
    }
}
