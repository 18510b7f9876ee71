/*
 * Map display object that adds no behavior of its own to its base drawing object.
 */
using DashEditor.Model.Graphics;
using DashEditor.Views;

namespace DashEditor.Model.DisplayObjects
{
    public class DisplayMap : DisplayDrawingObject
    {
        /// <summary>
        /// Hands both arguments unchanged to the base constructor and does nothing else.
        /// </summary>
        public DisplayMap(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {
           
        }
    }
}
