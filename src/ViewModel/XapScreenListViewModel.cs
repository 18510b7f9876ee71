/*
 * Holds the editor's screen thumbnails in an ObservableCollection, which raises change
 * notifications when items are added or removed, so a bound list view updates without extra code.
 */
using DashEditor.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DashEditor.ViewModel
{
    public class XapScreenListViewModel
    {
        #region [Event]

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region [Accessors]

        public ObservableCollection<GalvozaScreenThumbnail> ScreenList { get; set; } = new ObservableCollection<GalvozaScreenThumbnail>();

        #endregion

        public void SerializeScreens(string filePathParam)
        {

        }

        public void LoadScreens(string filePathParam)
        {

        }
    }
}
