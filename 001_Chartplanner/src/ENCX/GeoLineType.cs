/*
 * Selects how a line between two points runs: along a great circle or a rhumb line.
 */
namespace ENCX
{
    public enum GeoLineType
    {
        glt_GREAT_CIRCLE,
        glt_RHUMB_LINE
    }
}
