using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_0.Models
{
    /// <summary>
    /// Container for the waypoints.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
    public class Waypoints : IWaypoints
    {
        /// <summary>
        /// The default waypoint.
        /// </summary>
        [XmlElement("defaultWaypoint")]
        public DefaultWaypoint DefaultWaypoint { get; set; }

        /// <summary>
        /// Collection of route points.
        /// </summary>
        [XmlElement("waypoint")]
        [MinLength(2, ErrorMessage = "A route must contain at least 2 waypoints")]
        public List<Waypoint> WaypointList { get; set; }

        /// <summary>
        /// The user extensions. Can hold one or more extension elements holding specific types of data.
        /// </summary>
        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        /// <summary>
        /// Explicit interface members let callers work through IWaypoints while the XML serializer
        /// sees only the concrete types.
        /// </summary>
        IDefaultWaypoint IWaypoints.DefaultWaypoint
        {
            get => DefaultWaypoint;
            // The setter casts, so assigning any other IDefaultWaypoint implementation throws
            // InvalidCastException; null passes through.
            set => DefaultWaypoint = (DefaultWaypoint)value;
        }

        IEnumerable<IWaypoint> IWaypoints.WaypointList
        {
            get => WaypointList;
            // Null stays null rather than becoming an empty list; an element that is not a
            // Waypoint throws during Cast.
            set => WaypointList = value?.Cast<Waypoint>().ToList();
        }

        IExtensions IWaypoints.Extensions
        {
            get => Extensions;
            set => Extensions = (Extensions)value;
        }

        /// <summary>
        /// Starting with an empty list means a file with no waypoint elements still yields a
        /// non-null list.
        /// </summary>
        public Waypoints()
        {
            // Initialize the WaypointList to an empty list
            WaypointList = [];
        }

    }
}
