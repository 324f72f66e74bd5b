/*
 * Holds the RTZ 1.1 waypoint list with an optional default waypoint and extensions. Interface
 * members expose them to shared code and cast to and from the 1.1 classes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Chartplanner.Rtz.Common.Models;
using System.Linq;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1.Models
{
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
	public class Waypoints : IWaypoints
	{
		public Waypoints()
		{
			WaypointList = new List<Waypoint>();
		}

		[XmlElement("defaultWaypoint")]
		public DefaultWaypoint DefaultWaypoint { get; set; }

		/// <summary>
		/// Because the list starts empty, a new Waypoints fails this check until two waypoints are
		/// added; the check runs only under DataAnnotations validation.
		/// </summary>
		[XmlElement("waypoint")]
		[MinLength(2, ErrorMessage = "A route must contain at least 2 waypoints")]
		public List<Waypoint> WaypointList { get; set; }

		[XmlElement("extensions")]
		public Extensions Extensions { get; set; }

		/*
		 * Member interface implementations
		 */
		IDefaultWaypoint IWaypoints.DefaultWaypoint
		{
			get { return this.DefaultWaypoint; }
			set { this.DefaultWaypoint = (DefaultWaypoint)value; }
		}

		IEnumerable<IWaypoint> IWaypoints.WaypointList
		{
			get { return this.WaypointList?.Cast<IWaypoint>(); }
			set { this.WaypointList = value?.Cast<Waypoint>().ToList(); }
		}

		IExtensions IWaypoints.Extensions
		{
			get { return this.Extensions; }
			set { this.Extensions = (Extensions)value; }
		}
	}
}
