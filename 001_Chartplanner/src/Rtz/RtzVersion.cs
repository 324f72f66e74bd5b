/*
 * The supported RTZ format versions, from 1.0 through 1.2.
 */
namespace Chartplanner.Rtz
{
    public enum RtzVersion
    {
        V1_0,
        V1_1,
        V1_2
    }
}
