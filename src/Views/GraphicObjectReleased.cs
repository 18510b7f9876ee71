/*
 * Parameterless void handler signature, so handlers get no sender or arguments.
 */
namespace DashEditor.Views
{
    public delegate void GraphicObjectReleased();
}
