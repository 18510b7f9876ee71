using DashEditor.Model;
using DashEditor.Utils;
using System.Windows;

namespace DashEditor.Utils
{
    /// <summary>
    /// Routed event args that carry the screen thumbnail being deleted to the handlers.
    /// </summary>
    public class GalvozaDeleteScreenEvent : RoutedEventArgs
    {
        public GalvozaScreenThumbnail screen { get; set; }

        public GalvozaDeleteScreenEvent(GalvozaScreenThumbnail screenParam)
        {
            this.screen = screenParam;
        }
    }
}
