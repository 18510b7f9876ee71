/*
 * Handler signature that carries a screen name, a BitmapImage and a separate ImageSource.
 */
using System.Windows.Media.Imaging;

namespace DashEditor.Views
{
    public delegate void SelectedScreenChanged(string screenName, BitmapImage image, System.Windows.Media.ImageSource src);
}
