using System.Collections.Generic;

namespace DashEditor.Model
{
    /// <summary>
    /// A screen of the layout: its name, its background (a path under PATH_CONFIGS) and the Ids of
    /// the widgets shown on it.
    /// </summary>
    public class GalvozaScreenThumbnail
    {
        public string Name { get; set; }

        public string BackgroundImage { get; set; } = "";

        public int TypeScreen { get; set; }

        public List<int> GraphicObjectList { get; set; } = new List<int>();

        public GalvozaScreenThumbnail() { }

        public GalvozaScreenThumbnail(string name)
        {
            Name = name;
        }
    }
}
