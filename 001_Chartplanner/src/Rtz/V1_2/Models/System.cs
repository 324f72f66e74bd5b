/*
 * Defines the RTZ 1.2 route model that XmlSerializer reads and writes: a route with its info,
 * waypoints, schedules and extensions, plus the leg, manual-schedule and position types it uses.
 * Each optional number or enum is kept as a nullable typed property that the serializer ignores,
 * and is paired with a string attribute property that converts it using the invariant culture.
 * Matching ShouldSerialize methods leave out attributes whose value is null. Explicit interface
 * members expose the same data through the version-neutral interfaces and cast incoming values
 * back to the concrete 1.2 types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_2.Models
{
    /// <summary>
    /// Per-leg settings, all optional; the typed properties are what code uses, while the paired
    /// string properties are what appear in the XML.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public class Leg : ILeg
    {
        /// <summary>
        /// The Range check runs only when the object is validated through DataAnnotations; the
        /// setter and the XML parser accept any decimal, for example 12.
        /// </summary>
        [XmlIgnore]
        [Range(0d, 10d, ErrorMessage = "Starboard XTD must be between 0.0 and 10.0 nautical miles")]
        public decimal? StarboardXTD { get; set; }

        [XmlAttribute("starboardXTD")]
        public string StarboardXTDString
        {
            // Formats with the invariant culture, so 0.25m is written as "0.25" whatever the
            // machine's locale, and null yields null.
            get { return StarboardXTD?.ToString(CultureInfo.InvariantCulture); }
            // Null, empty or whitespace text clears the value; any other text must parse as an
            // invariant-culture decimal, otherwise decimal.Parse throws and deserialization fails.
            set { StarboardXTD = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize plus the property name before writing, so an unset
        /// value leaves the attribute out instead of writing an empty one; the same pattern repeats
        /// for every attribute below.
        /// </summary>
        public bool ShouldSerializeStarboardXTDString() { return StarboardXTD != null; }

        [XmlIgnore]
        [Range(0d, 10d, ErrorMessage = "Portside XTD must be between 0.0 and 10.0 nautical miles")]
        public decimal? PortsideXTD { get; set; }

        [XmlAttribute("portsideXTD")]
        public string PortsideXTDString
        {
            get { return PortsideXTD?.ToString(CultureInfo.InvariantCulture); }
            set { PortsideXTD = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializePortsideXTDString() { return PortsideXTD != null; }

        /// <summary>
        /// double.MaxValue serves as an open upper bound, so only negative values fail validation.
        /// </summary>
        [XmlIgnore]
        [Range(0d, double.MaxValue, ErrorMessage = "Safety contour must be greater than or equal to 0.0")]
        public decimal? SafetyContour { get; set; }

        [XmlAttribute("safetyContour")]
        public string SafetyContourString
        {
            get { return SafetyContour?.ToString(CultureInfo.InvariantCulture); }
            set { SafetyContour = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializeSafetyContourString() { return SafetyContour != null; }

        [XmlIgnore]
        [Range(0d, double.MaxValue, ErrorMessage = "Safety depth must be greater than or equal to 0.0")]
        public decimal? SafetyDepth { get; set; }

        [XmlAttribute("safetyDepth")]
        public string SafetyDepthString
        {
            get { return SafetyDepth?.ToString(CultureInfo.InvariantCulture); }
            set { SafetyDepth = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializeSafetyDepthString() { return SafetyDepth != null; }

        [XmlIgnore]
        public GeometryType? GeometryType { get; set; }

        [XmlAttribute("geometryType")]
        public string GeometryTypeString
        {
            get { return GeometryType?.ToString(); }
            // Enum.Parse is case-sensitive here and throws on a name that is not a GeometryType
            // member; the getter writes the member name, so written files read back unchanged.
            set { GeometryType = !string.IsNullOrWhiteSpace(value) ? (GeometryType?)Enum.Parse(typeof (GeometryType), value) : null; }
        }
        public bool ShouldSerializeGeometryTypeString() { return GeometryType != null; }

        [XmlIgnore]
        [Range(0d, double.MaxValue, ErrorMessage = "Minimum speed must be greater than or equal to 0.0")]
        public decimal? SpeedMin { get; set; }

        [XmlAttribute("speedMin")]
        public string SpeedMinString
        {
            get { return SpeedMin?.ToString(CultureInfo.InvariantCulture); }
            set { SpeedMin = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializeSpeedMinString() { return SpeedMin != null; }

        [XmlIgnore]
        [Range(0d, double.MaxValue, ErrorMessage = "Maximum speed must be greater than or equal to 0.0")]
        public decimal? SpeedMax { get; set; }

        [XmlAttribute("speedMax")]
        public string SpeedMaxString
        {
            get { return SpeedMax?.ToString(CultureInfo.InvariantCulture); }
            set { SpeedMax = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializeSpeedMaxString() { return SpeedMax != null; }

        [XmlIgnore]
        [Range(0d, double.MaxValue, ErrorMessage = "Forward draught must be greater than or equal to 0.0")]
        public decimal? DraughtForward { get; set; }

        [XmlAttribute("draughtForward")]
        public string DraughtForwardString
        {
            get { return DraughtForward?.ToString(CultureInfo.InvariantCulture); }
            set { DraughtForward = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializeDraughtForwardString() { return DraughtForward != null; }

        [XmlIgnore]
        [Range(0d, double.MaxValue, ErrorMessage = "Aft draught must be greater than or equal to 0.0")]
        public decimal? DraughtAft { get; set; }

        [XmlAttribute("draughtAft")]
        public string DraughtAftString
        {
            get { return DraughtAft?.ToString(CultureInfo.InvariantCulture); }
            set { DraughtAft = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializeDraughtAftString() { return DraughtAft != null; }

        [XmlIgnore]
        [Range(0d, double.MaxValue, ErrorMessage = "Static UKC must be greater than or equal to 0.0")]
        public decimal? StaticUKC { get; set; }

        [XmlAttribute("staticUKC")]
        public string StaticUKCString
        {
            get { return StaticUKC?.ToString(CultureInfo.InvariantCulture); }
            set { StaticUKC = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializeStaticUKCString() { return StaticUKC != null; }

        [XmlIgnore]
        [Range(0d, double.MaxValue, ErrorMessage = "Dynamic UKC must be greater than or equal to 0.0")]
        public decimal? DynamicUKC { get; set; }

        [XmlAttribute("dynamicUKC")]
        public string DynamicUKCString
        {
            get { return DynamicUKC?.ToString(CultureInfo.InvariantCulture); }
            set { DynamicUKC = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializeDynamicUKCString() { return DynamicUKC != null; }

        [XmlIgnore]
        [Range(0d, double.MaxValue, ErrorMessage = "Masthead height must be greater than or equal to 0.0")]
        public decimal? Masthead { get; set; }

        [XmlAttribute("masthead")]
        public string MastheadString
        {
            get { return Masthead?.ToString(CultureInfo.InvariantCulture); }
            set { Masthead = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?)null; }
        }
        public bool ShouldSerializeMastheadString() { return Masthead != null; }

        /// <summary>
        /// Plain string attributes need no ShouldSerialize method because XmlSerializer omits a
        /// string attribute whose value is null.
        /// </summary>
        [XmlAttribute("legReport")]
        public string LegReport { get; set; }

        [XmlAttribute("legInfo")]
        public string LegInfo { get; set; }

        [XmlAttribute("legNote1")]
        public string LegNote1 { get; set; }

        [XmlAttribute("legNote2")]
        public string LegNote2 { get; set; }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        /// <summary>
        /// Assigning an IExtensions that is not this namespace's Extensions throws
        /// InvalidCastException; null passes through and clears the element.
        /// </summary>
        IExtensions ILeg.Extensions
        {
            get { return Extensions; }
            set { Extensions = (Extensions)value; }
        }

        /// <summary>
        /// Reports whether any optional value is present. Text fields count only with
        /// non-whitespace content, while Extensions counts whenever it is non-null, even if empty;
        /// a leg whose only value is LegNote1 = " " returns false.
        /// </summary>
        public bool HasNonDefaultValues()
        {
            return
                StarboardXTD != null ||
                PortsideXTD != null ||
                SafetyContour != null ||
                SafetyDepth != null ||
                GeometryType != null ||
                SpeedMin != null ||
                SpeedMax != null ||
                DraughtForward != null ||
                DraughtAft != null ||
                StaticUKC != null ||
                DynamicUKC != null ||
                Masthead != null ||
                !string.IsNullOrWhiteSpace(LegReport) ||
                !string.IsNullOrWhiteSpace(LegInfo) ||
                !string.IsNullOrWhiteSpace(LegNote1) ||
                !string.IsNullOrWhiteSpace(LegNote2) ||
                Extensions != null;
        }
    }

    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public class Manual : IManual
    {
        /// <summary>
        /// Without a wrapper element, each item is written as a repeated scheduleElement sibling.
        /// MinLength is enforced only by validation.
        /// </summary>
        [XmlElement("scheduleElement")]
        [MinLength(1, ErrorMessage = "Manual schedule must contain at least one schedule element")]
        public List<ScheduleElement> ScheduleElements { get; set; }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        /// <summary>
        /// The getter returns a lazy cast over the live list. The setter copies into a new list,
        /// and ToList throws InvalidCastException if an item is not a concrete ScheduleElement.
        /// </summary>
        IEnumerable<IScheduleElement> IManual.ScheduleElements
        {
            get { return ScheduleElements?.Cast<IScheduleElement>(); }
            set { ScheduleElements = value?.Cast<ScheduleElement>().ToList(); }
        }

        IExtensions IManual.Extensions
        {
            get { return Extensions; }
            set { Extensions = (Extensions)value; }
        }

        /// <summary>
        /// Starts with an empty list so callers can add items at once; it still fails the MinLength
        /// rule until at least one element is added.
        /// </summary>
        public Manual()
        {
            ScheduleElements = new List<ScheduleElement>();
        }
    }

    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public class Position : IPosition
    {
        /// <summary>
        /// Latitude and longitude are non-nullable, so a missing lat or lon attribute leaves 0
        /// after deserialization; the ranges are checked only by validation.
        /// </summary>
        [XmlAttribute("lat")]
        [Required]
        [Range(-90d, 90d, ErrorMessage = "Latitude must be between -90.0 and 90.0 degrees")]
        public decimal Latitude { get; set; }

        [XmlAttribute("lon")]
        [Required]
        [Range(-180d, 179.999999, ErrorMessage = "Longitude must be between -180.0 and 180.0 degrees")]
        public decimal Longitude { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public Position() { }
        public Position(decimal latitude, decimal longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    /// <summary>
    /// XmlRoot makes Route the document element, named "route" in the RTZ 1.2 namespace, so it is
    /// the type passed to XmlSerializer for whole files.
    /// </summary>
    [XmlRoot("route", Namespace = "http://www.cirm.org/RTZ/1/2")]
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public class Route : IRtzRoute
    {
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

        /// <summary>
        /// Like Leg.Extensions, each setter here casts to the concrete 1.2 type and throws if given
        /// another implementation.
        /// </summary>
        IRouteInfo IRtzRoute.RouteInfo
        {
            get { return RouteInfo; }
            set { RouteInfo = (RouteInfo)value; }
        }

        IWaypoints IRtzRoute.Waypoints
        {
            get { return Waypoints; }
            set { Waypoints = (Waypoints)value; }
        }

        ISchedules IRtzRoute.Schedules
        {
            get { return Schedules; }
            set { Schedules = (Schedules)value; }
        }

        IExtensions IRtzRoute.Extensions
        {
            get { return Extensions; }
            set { Extensions = (Extensions)value; }
        }

        /// <summary>
        /// XmlSerializer runs this constructor before applying attributes, so a file's version
        /// attribute overwrites "1.2", while a file without one keeps it.
        /// </summary>
        public Route()
        {
            Version = "1.2";
        }

        /// <summary>
        /// Chains to this() for the version, then fills the two required children other than
        /// Version; Schedules and Extensions stay null and are not written.
        /// </summary>
        public Route(string routeName) : this()
        {
            RouteInfo = new RouteInfo { RouteName = routeName };
            Waypoints = new Waypoints();
        }
    }
}
