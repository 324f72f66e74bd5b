using System;

namespace Chartplanner.Mapping.HitTesting
{
    /// <summary>
    /// The hit test target.
    /// </summary>
    [Flags]
    public enum HitTestTarget
    {
        /// <summary>
        /// Normal items only
        /// </summary>
        Normal = 1,

        /// <summary>
        /// Selected items only
        /// </summary>
        Selected = 2,

        /// <summary>
        /// Both selected and normal items
        /// </summary>
        Both = Normal + Selected
    }
}
