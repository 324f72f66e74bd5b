/*
 * Stores a V1_1 latitude and longitude in decimal degrees as the lat and lon attributes.
 */
using Chartplanner.Rtz.Common.Models;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Position : IPosition
    {
        [XmlAttribute("lat")]
        [Required]
        [Range(-90, 90, ErrorMessage = "Latitude must be between -90.0 and 90.0 degrees")]
        public decimal Latitude { get; set; }
        [XmlAttribute("lon")]
        [Required]
        [Range(-180, 179.999999, ErrorMessage = "Longitude must be between -180.0 and 180.0 degrees")]
        public decimal Longitude { get; set; }

        /// <summary>
        /// XmlSerializer needs this empty constructor to create the object before filling lat and
        /// lon.
        /// </summary>
        public Position()
        {
        }

        public Position(decimal latitude, decimal longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }
    }
}
