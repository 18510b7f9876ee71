namespace DashEditor.Model.Graphics
{
    /// <summary>
    /// Image (file name in the configuration's Masks folder) filled with the data's colour.
    /// </summary>
    public class GalvozaMask : GalvozaGraphicObject
    {
        private int _sourceTable;

        public override ObjectType Type { get { return ObjectType.Mask; } }

        public string imageName { get; set; } = "";

        public int SourceTable { get { return _sourceTable; } set { SetProperty(ref _sourceTable, value, "SourceTable"); } }
    }
}
