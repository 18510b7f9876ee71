/*
 * Signature matches MouseEventArgs.GetPosition, so that method can be assigned directly.
 */
using System.Windows;

namespace DashEditor.Views.Windows
{
    public delegate Point GetPosition(IInputElement element);
}
