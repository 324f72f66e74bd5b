/*
 * Represents one RTZ 1.2 route waypoint for XmlSerializer: an id, a revision, an optional name and
 * turn radius, a required position and an optional leg. ShouldSerialize methods drop the name and
 * leg when they carry only default content. The explicit IWaypoint members let version-neutral
 * code read and write the waypoint, casting back to this namespace's Position, Leg and Extensions
 * types.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;
using System.Globalization;

namespace Chartplanner.Rtz.V1_2.Models;

[XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
public class Waypoint : IWaypoint
{
    [XmlAttribute("id")]
    [Required]
    public uint Id { get; set; }

    [XmlAttribute("revision")]
    [Required]
    public uint Revision { get; set; }

    [XmlAttribute("name")]
    public string? Name { get; set; }

    /// <summary>
    /// A name that matches the default WP plus the id is not written, so Id 7 with Name "WP7"
    /// produces no name attribute.
    /// </summary>
    public bool ShouldSerializeName() => !string.IsNullOrWhiteSpace(Name) && Name != $"WP{Id}";

    [XmlIgnore]
    [Range(0.0, 5.0, ErrorMessage = "Radius must be between 0.0 and 5.0 nautical miles")]
    public decimal? Radius { get; set; }

    [XmlAttribute("radius")]
    public string? RadiusString
    {
        get => Radius?.ToString(CultureInfo.InvariantCulture);
        set => Radius = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeRadiusString() => Radius.HasValue;

    [XmlElement("position")]
    [Required]
    public Position Position { get; set; }

    [XmlElement("leg")]
    public Leg? Leg { get; set; }

    /// <summary>
    /// The leg is written only if its geometry type is set to something other than Loxodrome, or if
    /// its HasNonDefaultValues check returns true.
    /// </summary>
    public bool ShouldSerializeLeg() => Leg is not null && ((Leg.GeometryType.HasValue && Leg.GeometryType != GeometryType.Loxodrome) || Leg.HasNonDefaultValues());

    [XmlElement("extensions")]
    public Extensions? Extensions { get; set; }

    // Explicit interface implementations for version-agnostic access

    uint? IWaypoint.Revision 
    { 
        get => Revision;
        // A null revision from version-neutral code becomes 0.
        set =>Revision = value ?? 0;
    }
    
    IPosition IWaypoint.Position 
    { 
        get => Position; 
        set => Position = (Position)value; 
    }

    ILeg? IWaypoint.Leg 
    { 
        get => Leg; 
        set => Leg = (Leg?)value; 
    }

    IExtensions? IWaypoint.Extensions 
    { 
        get => Extensions; 
        set => Extensions = (Extensions?)value; 
    }

    public Waypoint()
    {
        Revision = 0;
    }

    public Waypoint(uint id, Position position)
    {
        Id = id;
        Position = position;
        Revision = 0;
    }
}
