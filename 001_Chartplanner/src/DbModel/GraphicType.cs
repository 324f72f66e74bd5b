namespace Chartplanner.DbModel
{
    /// <summary>
    /// Used by the Route and GraphicFilter objects
    /// </summary>
    public enum GraphicType
    {
        Tracing,
        Note,
        Block,
        DepthTable,
        Unknown
    }
}
