using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_1.Models
{
    /// <summary>
    /// Represents the default waypoint settings for a route or route plan in RTZ version 1.1.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class DefaultWaypoint : IDefaultWaypoint
    {
        // Radius property is used internally (setter/getter)
        // When serializing, RadiusString is used instead (see XmlAttribute below)
        [XmlIgnore]
        [Range(0.0, 9.999999, ErrorMessage = "Default radius must be between 0.0 and 10.0 nautical miles")]
        public decimal? Radius { get; set; }
        
        /// <summary>
        /// The value is written and read with the invariant culture, so a radius of 2.5 is always
        /// "2.5", never "2,5", whatever the machine locale. An empty or whitespace attribute reads
        /// as no radius, and text that is not a number throws FormatException.
        /// </summary>
        [XmlAttribute("radius")]
        public string RadiusString 
        { 
            get => Radius.HasValue ? 
                Radius.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : 
                null; 
            set => Radius = !string.IsNullOrWhiteSpace(value) ? 
                decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : 
                null; 
        }
        
        /// <summary>
        /// XmlSerializer calls this by naming convention. Returning false leaves the radius
        /// attribute out entirely.
        /// </summary>
        public bool ShouldSerializeRadiusString()
        {
            // Only serialize if Radius has a value
            // This ensures the radius attribute is always written when present
            return Radius.HasValue;
        }

        [XmlElement("leg")]
        public Leg Leg { get; set; }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        ILeg IDefaultWaypoint.Leg 
        { 
            get => Leg; 
            // A direct cast: only a v1.1 Leg or null can be assigned through the interface.
            set => Leg = (Leg)value; 
        }
        
        IExtensions IDefaultWaypoint.Extensions 
        { 
            get => Extensions; 
            // A direct cast: only v1.1 Extensions or null can be assigned through the interface.
            set => Extensions = (Extensions)value; 
        }
    }
}
