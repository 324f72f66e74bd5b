namespace ENCX
{
    /// <summary>
    /// Line geometry between points: great circle or rhumb line.
    /// </summary>
    public enum GeoLineType
    {
        GL_GreatCircle,
        GL_Rhumb
    }
}
