/*
 * Ntm modes; None is zero, so it is the default value.
 */
namespace Chartplanner.NTM
{
    public enum NtmMode
    {
        None,
        Corrections,
        Cumulative,
        TandP,
        Search
    }
}
