/*
 * Forms the root of a V1_1 RTZ document: the route element with its version attribute, route info,
 * waypoints, and optional schedules and extensions. The serializer reads and writes the typed
 * properties. The explicit IRtzRoute members hand the same objects to version-neutral code and
 * cast incoming values back to V1_1 types, throwing InvalidCastException for other versions.
 */
using Chartplanner.Rtz.Common.Models;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1.Models
{
    [XmlRoot("route", Namespace = "http://www.cirm.org/RTZ/1/1")]
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Route : IRtzRoute
    {
        [XmlAttribute("version")]
        [Required]
        public string Version { get; set; }

        [XmlElement("routeInfo")]
        [Required]
        public RouteInfo RouteInfo { get; set; }

        [XmlElement("waypoints")]
        [Required]
        public Waypoints Waypoints { get; set; }

        [XmlElement("schedules")]
        public Schedules Schedules { get; set; }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        #region IRoute Implementation

        IRouteInfo IRtzRoute.RouteInfo
        {
            get => RouteInfo;
            set => RouteInfo = (RouteInfo)value;
        }

        IWaypoints IRtzRoute.Waypoints
        {
            get => Waypoints;
            set => Waypoints = (Waypoints)value;
        }

        ISchedules IRtzRoute.Schedules
        {
            get => Schedules;
            set => Schedules = (Schedules)value;
        }

        IExtensions IRtzRoute.Extensions
        {
            get => Extensions;
            set => Extensions = (Extensions)value;
        }

        #endregion

        public Route()
        {
            // Set here so every new route carries version 1.1. When reading, the serializer calls
            // this constructor first and then overwrites Version with the file's attribute.
            this.Version = "1.1";
        }

        public Route(string routeName) : this()
        {
            // Builds the required route info and an empty waypoint list. Schedules and Extensions
            // stay null, so their elements are left out when written.
            RouteInfo = new RouteInfo()
            {
                RouteName = routeName,
            };
            Waypoints = new Waypoints();
        }
    }
}
