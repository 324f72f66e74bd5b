namespace Chartplanner.Mapping.HitTesting
{
    /// <summary>
    /// The hit test kinds.
    /// </summary>
    public enum HitTestKind
    {
        /// <summary>
        /// The point.
        /// </summary>
        Point,

        /// <summary>
        /// The area.
        /// </summary>
        Area,

        /// <summary>
        /// The route.
        /// </summary>
        Route,

        /// <summary>
        /// The tool tip.
        /// </summary>
        ToolTip
    }
}
