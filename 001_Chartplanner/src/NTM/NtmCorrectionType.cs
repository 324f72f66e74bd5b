/*
 * Kinds of Ntm correction; Unknown is zero, so it is the default value.
 */
namespace Chartplanner.NTM
{
    public enum NtmCorrectionType
    {
        Unknown,
        ChartUpdate,
        Preliminary,
        Temporary,
        NewEdition,
        NewPublication,
        Withdrawn
    }
}
