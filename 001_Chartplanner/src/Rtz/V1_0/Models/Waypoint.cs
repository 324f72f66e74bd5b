/*
 * Models one RTZ 1.0 route waypoint for XmlSerializer: id, revision, name and turn radius as
 * attributes, with position, leg and extensions as child elements. Nullable values reach XML
 * through string properties, and ShouldSerialize methods keep defaults out of the output,
 * including a name of the form WP plus the id and a leg with nothing beyond loxodrome defaults.
 */
using Chartplanner.Rtz.Common.Models;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_0.Models
{

    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
    public class Waypoint : IWaypoint
    {
        [XmlAttribute("id")]
        [Required]
        public uint Id { get; set; }

        [XmlIgnore]
        public uint? Revision { get; set; }

        [XmlAttribute("revision")]
        public string? RevisionString
        {
            get => Revision?.ToString();
            set => Revision = string.IsNullOrWhiteSpace(value) ? null : uint.Parse(value);
        }

        public bool ShouldSerializeRevisionString() => Revision.HasValue;

        [XmlAttribute("name")]
        public string? Name { get; set; }

        /// <summary>
        /// With Id 7 and Name WP7 no name attribute is written, so reading the file back leaves
        /// Name null.
        /// </summary>
        public bool ShouldSerializeName() => !string.IsNullOrWhiteSpace(Name) && Name != $"WP{Id}";

        /// <summary>
        /// The setter stores any decimal; only a validator rejects 10 or more, or a negative
        /// radius.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Range(0.0, 9.999999, ErrorMessage = "Radius must be between 0.0 and 10.0 nautical miles")]
        public decimal? Radius { get; set; }

        [System.Xml.Serialization.XmlAttribute("radius")]
        public string? RadiusString
        {
            get => Radius?.ToString(CultureInfo.InvariantCulture);
            set => Radius = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeRadiusString() => Radius.HasValue;

        [XmlElement("position")]
        [Required]
        public Position? Position { get; set; }

        [XmlElement("leg")]
        public Leg? Leg { get; set; }

        /// <summary>
        /// A leg is written when its geometry type is set to something other than Loxodrome, or
        /// when HasNonDefaultValues reports other data; a null geometry type alone does not force
        /// it out.
        /// </summary>
        public bool ShouldSerializeLeg() => Leg != null && ((Leg.GeometryType.HasValue && Leg.GeometryType != GeometryType.Loxodrome) || Leg.HasNonDefaultValues());

        [XmlElement("extensions")]
        public Extensions? Extensions { get; set; }

        /// <summary>
        /// Each cast throws InvalidCastException when given an interface implementation other than
        /// this namespace's class.
        /// </summary>
        IPosition? IWaypoint.Position { get => Position; set => Position = (Position?)value; }
        ILeg? IWaypoint.Leg { get => Leg; set => Leg = (Leg?)value; }
        IExtensions? IWaypoint.Extensions { get => Extensions; set => Extensions = (Extensions?)value; }

        public Waypoint()
        {
            Revision = null;
        }

        public Waypoint(uint id, Position position)
        {
            Id = id;
            Position = position;
            Revision = null;
        }
    }
}
