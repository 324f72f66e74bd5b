/*
 * Drawing states for map items, numbered 0 for Transparant through 4 for Attention.
 */
namespace Chartplanner.Mapping.Functions
{
    public enum VisualState
    {
        Transparant = 0,
        Normal = 1,
        Highlighted = 2,
        Selected = 3,
        Attention = 4
    }
}
