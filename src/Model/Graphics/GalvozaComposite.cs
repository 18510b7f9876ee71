/*
 * Composite widget: adds only its kind to the base widget properties.
 */
namespace DashEditor.Model.Graphics
{
    public class GalvozaComposite : GalvozaGraphicObject
    {
        public override ObjectType Type { get { return ObjectType.Composite; } }
    }
}
