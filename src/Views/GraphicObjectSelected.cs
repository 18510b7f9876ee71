/*
 * Parameterless void handler signature, so subscribers learn nothing beyond the call.
 */
namespace DashEditor.Views
{
    public delegate void GraphicObjectSelected();
}
