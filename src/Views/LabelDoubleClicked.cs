using DashEditor.Model.Graphics;

namespace DashEditor.Views
{
    /// <summary>
    /// Passes the clicked GalvozaLabel itself rather than a sender object.
    /// </summary>
    public delegate void LabelDoubleClicked(GalvozaLabel lbl);
}
