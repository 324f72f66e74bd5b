/*
 * Four port size classes, ordered from VerySmall to Large.
 */
namespace Chartplanner.Model
{
    public enum Portsize
    {
        VerySmall,
        Small,
        Medium,
        Large
    }
}
