/*
 * Holds the waypoint section of a V1_2 route: an optional default waypoint, the waypoint list and
 * extensions. It is bound to the 1/2 namespace and exposed through IWaypoints with casts to the
 * V1_2 types.
 */
using Chartplanner.Rtz.Common.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_2.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public class Waypoints : IWaypoints
    {
        [XmlElement("defaultWaypoint")]
        public DefaultWaypoint DefaultWaypoint { get; set; }

        [XmlElement("waypoint")]
        [MinLength(2, ErrorMessage = "A route must contain at least 2 waypoints")]
        public List<Waypoint> WaypointList { get; set; }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        #region IWaypoints Implementation

        IDefaultWaypoint IWaypoints.DefaultWaypoint
        {
            get => DefaultWaypoint;
            set => DefaultWaypoint = (DefaultWaypoint)value;
        }

        IEnumerable<IWaypoint> IWaypoints.WaypointList
        {
            get => WaypointList?.Cast<IWaypoint>();
            // ToList forces the cast at once, so a waypoint of another version throws
            // InvalidCastException here; null stores null.
            set => WaypointList = value?.Cast<Waypoint>().ToList();
        }

        IExtensions IWaypoints.Extensions
        {
            get => Extensions;
            set => Extensions = (Extensions)value;
        }

        #endregion

        public Waypoints()
        {
            this.WaypointList = new List<Waypoint>();
        }
    }
}
