namespace Chartplanner.Model
{
    /// <summary>
    /// The leg type.
    /// </summary>
    public enum LegType : byte
    {
        /// <summary>
        /// The rhumb line.
        /// </summary>
        RhumbLine,

        /// <summary>
        /// The great circle.
        /// </summary>
        GreatCircle
    }
}
