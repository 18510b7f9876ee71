/*
 * The explicit values put DISCRETE at 0, so default(JaugeType) is DISCRETE.
 */
using System;

namespace DashEditor.Views
{
    [Serializable]
    public enum JaugeType { CONTINUOUS = 1, DISCRETE = 0 };
}
