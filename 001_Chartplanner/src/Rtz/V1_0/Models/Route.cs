/*
 * Is the root route element of an RTZ 1.0 document, holding route info, waypoints, optional
 * schedules and extensions. Both constructors set Version to "1.0". The named constructor also
 * creates RouteInfo with the name and an empty Waypoints, leaving Schedules and Extensions null so
 * they are not written.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_0.Models
{
	[XmlRoot("route", Namespace = "http://www.cirm.org/RTZ/1/0")]
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
	public class Route : IRtzRoute
	{
		public Route()
		{
			// When reading, XmlSerializer calls this constructor and then overwrites Version with
			// the file's version attribute if one is present.
			this.Version = "1.0";
		}

		public Route(string routeName) : this()
		{
			this.RouteInfo = new RouteInfo() { RouteName = routeName };
			this.Waypoints = new Waypoints();
		}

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

		/*
		 * Member interface implementations
		 */
		IRouteInfo IRtzRoute.RouteInfo
		{
			get { return this.RouteInfo;  }
			set { this.RouteInfo = (RouteInfo)value; }
		}

		IWaypoints IRtzRoute.Waypoints
		{
			get { return this.Waypoints; }
			set { this.Waypoints = (Waypoints)value; }
		}

		ISchedules IRtzRoute.Schedules
		{
			get { return this.Schedules; }
			set { this.Schedules = (Schedules)value; }
		}

		IExtensions IRtzRoute.Extensions
		{
			get { return this.Extensions; }
			set { this.Extensions = (Extensions)value; }
		}
	}
}
