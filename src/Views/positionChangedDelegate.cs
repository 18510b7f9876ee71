/*
 * Handler signature that receives one WPF Point and returns nothing.
 */
using System.Windows;

namespace DashEditor.Views
{
    public delegate void positionChangedDelegate(Point pointParam);
}
