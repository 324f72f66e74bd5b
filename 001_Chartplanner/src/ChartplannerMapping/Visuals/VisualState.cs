/*
 * Bit flags for the states a map visual can combine, e.g. Selected plus Attention gives 12.
 */
using System;

namespace ChartplannerMapping.Visuals
{
    [Flags]
    public enum VisualState
    {
        None = 0,
        Highlighted = 1,
        Excluded = 2,
        Selected = 4,
        Attention = 8,
    }

}
