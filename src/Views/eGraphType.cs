/*
 * JAUGETYPE_DISCRETE, JAUGETYPE_AMBER and BARTYPE_HORIZONTAL all equal 0, and JAUGETYPE_CONTINUOUS
 * and BARTYPE_VERTICAL equal 1, so each set compares equal.
 */
using System;

namespace DashEditor.Views
{
    [Serializable]
    public enum eGraphType { ENUM_JAUGETYPE_DISCRETE = 0, ENUM_JAUGETYPE_CONTINUOUS = 1, ENUM_BARTYPE_HORIZONTAL = 0, ENUM_BARTYPE_VERTICAL = 1, ENUM_BARTYPE_CURVE = 2, ENUM_JAUGETYPE_AMBER = 0 };
}
