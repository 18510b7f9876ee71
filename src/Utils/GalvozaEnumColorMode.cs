/*
 * Two color choices: DATA_COLOR is 0 and CUSTOM_COLOR is 1.
 */
namespace DashEditor.Utils
{
    public enum GalvozaEnumColorMode {
        DATA_COLOR,
        CUSTOM_COLOR
    }
}
