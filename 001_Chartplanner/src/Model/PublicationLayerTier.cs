/*
 * Publication layer tiers, ordered from Overview to Berthing.
 */
namespace Chartplanner.Model
{
    public enum PublicationLayerTier
    {
        Overview,
        General,
        Coastal,
        Approach,
        Harbour,
        Berthing
    }
}
