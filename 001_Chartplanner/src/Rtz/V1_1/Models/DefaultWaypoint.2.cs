/*
 * Carries the defaults for waypoints of a V1_1 route: an optional radius attribute, a default leg
 * and extensions. The decimal radius is ignored by the serializer and travels through a string
 * property using invariant culture, so 0.5 is written and read as "0.5" on any machine.
 */
using Chartplanner.Rtz.Common;
using Chartplanner.Rtz.Common.Models;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class DefaultWaypoint : Common.Models.IDefaultWaypoint
    {
        #region Radius

        [XmlIgnore]
        [Range(0, 9.999999, ErrorMessage = "Default radius must be between 0.0 and 10.0 nautical miles")]
        public decimal? Radius { get; set; }
        [XmlAttribute("radius")]
        public string RadiusString
        {
            get => this.Radius?.ToString(CultureInfo.InvariantCulture);
            // Empty or whitespace text gives null, and non-numeric text throws FormatException.
            set => this.Radius = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// XmlSerializer finds this method by name, and returning false while Radius is null leaves
        /// the radius attribute out.
        /// </summary>
        public bool ShouldSerializeRadiusString() => this.Radius != null;

        #endregion

        #region IDefaultWaypoint Implementation

        [XmlElement("leg")]
        public Leg Leg { get; set; }

        ILeg IDefaultWaypoint.Leg
        {
            get => Leg;
            // The cast throws InvalidCastException for an ILeg of another version; null is kept.
            set => Leg = (Leg)value;
        }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        IExtensions IDefaultWaypoint.Extensions
        {
            get => Extensions;
            set => Extensions = (Extensions)value;
        }

        #endregion
    }
}
