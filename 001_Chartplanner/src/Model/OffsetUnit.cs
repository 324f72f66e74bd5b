/*
 * Units an offset can be given in: pixels, inset pixels or a fraction.
 */
namespace Chartplanner.Model
{
    internal enum OffsetUnit
    {
        Pixels,

        InsetPixels,

        Fraction
    }
}
