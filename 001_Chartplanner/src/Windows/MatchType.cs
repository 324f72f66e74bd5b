/*
 * Kinds of match: a port or a publication.
 */
namespace Chartplanner.Windows
{
    public enum MatchType
    {
        Port,
        Publication
    }
}
