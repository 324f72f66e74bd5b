using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_1.Models
{
    /// <summary>
    /// Waypoint element (v1.1)
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Waypoint : IWaypoint
    {
        /// <summary>
        /// Id attribute
        /// </summary>
        [XmlAttribute("id")]
        [Required]
        public uint Id { get; set; }

        /// <summary>
        /// Revision attribute
        /// </summary>
        [XmlIgnore]
        public uint? Revision { get; set; }

        [XmlAttribute("revision")]
        public string RevisionString
        {
            get => Revision?.ToString();
            // This parse uses the current culture, unlike the InvariantCulture parses used
            // elsewhere. Negative or non-numeric text throws.
            set => Revision = string.IsNullOrWhiteSpace(value) ? null : (uint?)uint.Parse(value);
        }

        public bool ShouldSerializeRevisionString() => Revision.HasValue;

        /// <summary>
        /// Name attribute
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Determines whether the Name property should be serialized to XML.
        /// Returns false if Name is null, empty, or equals the default name "WP{Id}".
        /// </summary>
        public bool ShouldSerializeName()
        {
            // Names equal to the generated default, e.g. "WP7" for Id 7, are omitted. A reader
            // therefore gets a null Name back instead of "WP7". The comparison is case-sensitive,
            // so "wp7" is still written.
            return !string.IsNullOrWhiteSpace(Name) && Name != $"WP{Id}";
        }

        /// <summary>
        /// Radius attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, 5.0, ErrorMessage = "Radius must be between 0.0 and 5.0 nautical miles")]
        public decimal? Radius { get; set; }

        [XmlAttribute("radius")]
        public string RadiusString
        {
            get => Radius?.ToString(System.Globalization.CultureInfo.InvariantCulture);
            set => Radius = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeRadiusString() => Radius.HasValue;

        /// <summary>
        /// Position element (required)
        /// </summary>
        [XmlElement("position")]
        [Required]
        public Position Position { get; set; }

        /// <summary>
        /// Leg element (optional)
        /// </summary>
        [XmlElement("leg")]
        public Leg Leg { get; set; }

        /// <summary>
        /// Determines whether the Leg property should be serialized to XML.
        /// Only serializes Leg if it has non-default values (GeometryType set and != Loxodrome, or other non-default values)
        /// </summary>
        public bool ShouldSerializeLeg()
        {
            // A waypoint without a leg writes no leg element at all.
            if (Leg == null)
                return false;
            
            // With no GeometryType or the default one (Loxodrome), serialize only if other values are set
            if (!Leg.GeometryType.HasValue || Leg.GeometryType == GeometryType.Loxodrome)
                return Leg.HasNonDefaultValues();
            
            // Any geometry type other than Loxodrome is written, even when every other leg value
            // is at its default.
            return true;
        }

        /// <summary>
        /// Extensions element (optional)
        /// </summary>
        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        IPosition IWaypoint.Position
        {
            get => Position;
            // The cast requires the concrete Position type. Any other IPosition implementation
            // throws InvalidCastException.
            set => Position = (Position)value;
        }

        ILeg IWaypoint.Leg
        {
            get => Leg;
            set => Leg = (Leg)value;
        }

        IExtensions IWaypoint.Extensions
        {
            get => Extensions;
            set => Extensions = (Extensions)value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Waypoint()
        {
            // This keeps the revision attribute out of the output until a revision is set.
            Revision = null;
        }

        /// <summary>
        /// Constructor with id and position
        /// </summary>
        public Waypoint(uint id, Position position)
        {
            Id = id;
            // The position is stored as given. Passing null leaves a required element unset until
            // validation runs.
            Position = position;
            Revision = null;
        }
    }
}
