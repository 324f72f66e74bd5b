/*
 * A route's waypoint list, plus the default waypoint whose values the waypoints share.
 */
using System.Collections.Generic;

namespace Chartplanner.Rtz.Common.Models
{
    public interface IWaypoints
    {
        IDefaultWaypoint DefaultWaypoint { get; set; }
        IEnumerable<IWaypoint> WaypointList { get; set; }
        IExtensions Extensions { get; set; }
    }
}
