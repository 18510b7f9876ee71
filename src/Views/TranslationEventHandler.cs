/*
 * Handler signature taking two ushort coordinates, each limited to 0 through 65535.
 */
namespace DashEditor.Views
{
    public delegate void TranslationEventHandler(ushort posX, ushort posY);
}
