using DashEditor.Utils;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Dot moved by two data channels, Data (X) and Data2 (Y), over axes drawn in BG.
    /// </summary>
    public class GalvozaGmeter : GalvozaGraphicObject
    {
        private string _data2;

        public override ObjectType Type { get { return ObjectType.Gmeter; } }

        [ItemsSource(typeof(canDataItemSource))]
        public string Data2 { get { return _data2; } set { SetProperty(ref _data2, value, "Data2"); } }
    }
}
