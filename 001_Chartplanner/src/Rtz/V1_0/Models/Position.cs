/*
 * Stores a waypoint position as decimal lat and lon attributes in the RTZ 1.0 namespace.
 * XmlSerializer uses the parameterless constructor when reading, and the Range checks apply only
 * when DataAnnotations validation runs.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_0.Models
{
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
	public class Position : IPosition
	{
		public Position()
		{
		}

		public Position(decimal latitude, decimal longitude)
		{
			this.Latitude = latitude;
			this.Longitude = longitude;
		}

		[XmlAttribute("lat")]
		[Required]
		[Range(-90, 90, ErrorMessage = "Latitude must be between -90.0 and 90.0 degrees")]
		public decimal Latitude { get; set; }

		[XmlAttribute("lon")]
		[Required]
		[Range(-180, 179.999999, ErrorMessage = "Longitude must be between -180.0 and 180.0 degrees")]
		public decimal Longitude { get; set; }
	}
}
