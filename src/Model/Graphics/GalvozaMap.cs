/*
 * Map widget: only its kind is added to base properties.
 */
namespace DashEditor.Model.Graphics
{
    public class GalvozaMap : GalvozaGraphicObject
    {
        public override ObjectType Type { get { return ObjectType.Map; } }
    }
}
