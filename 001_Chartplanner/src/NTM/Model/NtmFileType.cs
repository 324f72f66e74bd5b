/*
 * The two kinds of Ntm file: Tracing or WeeklyEdition.
 */
namespace Chartplanner.NTM.Model
{
    public enum NtmFileType
    {
        Tracing,
        WeeklyEdition
    }
}
