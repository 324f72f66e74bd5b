/*
 * Default radius and leg values that the waypoints of an RTZ route share.
 */
namespace Chartplanner.Rtz.Common.Models
{
    public interface IDefaultWaypoint
    {
        decimal? Radius { get; set; }
        ILeg Leg { get; set; }
        IExtensions Extensions { get; set; }
    }
}
