using DashEditor.Model;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace DashEditor.Utils
{
    /// <summary>
    /// XML entry where id is written as an attribute and value as child elements.
    /// </summary>
    public class GalvozaDicoItem
    {
        [XmlAttribute]
        public int id;
        public ObservableCollection<GalvozaDataVals> value;        
    }
}
