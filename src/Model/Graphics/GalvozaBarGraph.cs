using DashEditor.Utils;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Row of NbBars bars (1..30) lit up to the data value; GraphType is Horizontal, Vertical or
    /// Curve.
    /// </summary>
    public class GalvozaBarGraph : GalvozaGraphicObject
    {
        private int _nbBars = 10;
        private string _graphType = "Horizontal";
        private int _sourceTable;

        public override ObjectType Type { get { return ObjectType.BarGraph; } }

        public int NbBars { get { return _nbBars; } set { SetProperty(ref _nbBars, value, "NbBars"); } }

        [ItemsSource(typeof(graphTypeItemSource))]
        public string GraphType { get { return _graphType; } set { SetProperty(ref _graphType, value, "GraphType"); } }

        public int SourceTable { get { return _sourceTable; } set { SetProperty(ref _sourceTable, value, "SourceTable"); } }
    }
}
