/*
 * A composite display object that hides the translation event behind an empty default handler,
 * ignores isDropped, and whose SetSize always reports success without checking anything.
 */
using DashEditor.Model.Graphics;
using DashEditor.Views;
using System.Windows;
using System.Windows.Controls;

namespace DashEditor.Model.DisplayObjects
{
    public class DisplayComposite : DisplayObject
    {
        new public event OnTranslateCompositeObject OnCompositeTranslated = (Vector a) => { };
        public DisplayComposite(ScreenView _ScreenParam, IGalvozaGraphicObject obj, bool isDropped) : base(_ScreenParam, obj)
        {

        }

        public override bool SetSize()
        {
            return true;
        }
    }
}
