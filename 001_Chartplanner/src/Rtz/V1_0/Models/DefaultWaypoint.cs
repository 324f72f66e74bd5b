/*
 * Holds route-wide waypoint defaults: an optional radius, a default leg and extensions. The radius
 * is a nullable decimal hidden from XmlSerializer and exchanged through RadiusString, which uses
 * invariant culture and is left out of the output while the radius is null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_0.Models
{
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
	public class DefaultWaypoint : IDefaultWaypoint
	{
		[XmlIgnore]
		[Range(0, 9.999999, ErrorMessage = "Default radius must be between 0.0 and 10.0 nautical miles")]
		public decimal? Radius { get; set; }

		[XmlAttribute("radius")]
		public string RadiusString
		{
			get { return this.Radius?.ToString(CultureInfo.InvariantCulture); }
			set { this.Radius = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeRadiusString()
		{
			return this.Radius != null;
		}

		[XmlElement("leg")]
		public Leg Leg { get; set; }

		[XmlElement("extensions")]
		public Extensions Extensions { get; set; }

		/*
		 * Member interface implementations
		 */
		ILeg IDefaultWaypoint.Leg
		{
			get { return this.Leg; }
			// The cast throws InvalidCastException if the ILeg is not a 1.0 Leg; null passes
			// through unchanged.
			set { this.Leg = (Leg)value; }
		}

		IExtensions IDefaultWaypoint.Extensions
		{
			get { return this.Extensions; }
			set { this.Extensions = (Extensions)value; }
		}
	}
}
