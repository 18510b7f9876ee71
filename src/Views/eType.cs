/*
 * Nine serializable kinds, numbered from ENUM_TYPE_LABEL at 0 through ENUM_TYPE_PASSIVE_IMG at 8.
 */
using System;

namespace DashEditor.Views
{
    [Serializable]
    public enum eType { ENUM_TYPE_LABEL, ENUM_TYPE_DIGITS, ENUM_TYPE_BARGRAPH, ENUM_TYPE_JAUGE, ENUM_TYPE_PROGRESSBAR, ENUM_TYPE_ANALOG, ENUM_TYPE_MASK, ENUM_TYPE_PASSIVE_FRAME, ENUM_TYPE_PASSIVE_IMG  }
}
