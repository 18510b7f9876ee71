using System.Xml.Serialization;
using DashEditor.Model.Graphics;

namespace DashEditor
{
    /// <summary>
    /// Handler signature for a screen delete event.
    /// </summary>
    public delegate void XapDeleteScreenDelegate(object sender, DashEditor.Utils.XapDeleteScreenEvent e);
}

namespace DashEditor.Model
{
    /// <summary>
    /// Raised with no arguments when the document changes.
    /// </summary>
    public delegate void DocumentUpdated();
}
