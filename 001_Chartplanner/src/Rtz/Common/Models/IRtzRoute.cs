/*
 * The root of an RTZ route: format version, route info, waypoints, schedules and extensions.
 */
namespace Chartplanner.Rtz.Common.Models
{
    public interface IRtzRoute
    {
        string Version { get; set; }
        IRouteInfo RouteInfo { get; set; }
        IWaypoints Waypoints { get; set; }
        ISchedules Schedules { get; set; }
        IExtensions Extensions { get; set; }
    }
}
