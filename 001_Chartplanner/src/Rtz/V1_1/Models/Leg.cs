/*
 * Holds the per-leg settings of a V1_1 route, each as an optional XML attribute: cross-track
 * distances, safety contour and depth, geometry, speed range, draughts, under-keel clearances,
 * masthead height and text notes. Every numeric value lives in a nullable decimal that the
 * serializer ignores and is exposed through a paired string property. That property's getter
 * formats with invariant culture and its setter parses with it, so the file reads the same on any
 * machine. A matching ShouldSerialize method per string property drops the attribute while the
 * value is null, and HasNonDefaultValues reports whether any setting is present.
 */
using Chartplanner.Rtz.Common;
using Chartplanner.Rtz.Common.Models;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Leg : ILeg
    {
        #region XTD

        [XmlIgnore]
        [Range(0.0, 10.0, ErrorMessage = "Starboard XTD must be between 0.0 and 10.0 nautical miles")]
        public decimal? StarboardXTD { get; set; }
        [XmlAttribute("starboardXTD")]
        public string StarboardXTDString
        {
            // Null stays null, so nothing is written; 0.25 is written as "0.25".
            get => this.StarboardXTD?.ToString(CultureInfo.InvariantCulture);
            // Empty or whitespace text clears the value. Text that is not a number throws
            // FormatException, which aborts reading the file.
            set => this.StarboardXTD = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// XmlSerializer finds this method by the name ShouldSerialize plus the property name, and
        /// omits starboardXTD while it returns false.
        /// </summary>
        public bool ShouldSerializeStarboardXTDString() => this.StarboardXTD != null;

        [XmlIgnore]
        [Range(0.0, 10.0, ErrorMessage = "Portside XTD must be between 0.0 and 10.0 nautical miles")]
        public decimal? PortsideXTD { get; set; }
        [XmlAttribute("portsideXTD")]
        public string PortsideXTDString
        {
            get => this.PortsideXTD?.ToString(CultureInfo.InvariantCulture);
            // Follows the same parse rule as the starboard value: "1.0" gives 1.0, and a blank
            // attribute gives null.
            set => this.PortsideXTD = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializePortsideXTDString() => this.PortsideXTD != null;

        #endregion

        #region Safety

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Safety contour must be greater than or equal to 0.0")]
        public decimal? SafetyContour { get; set; }
        [XmlAttribute("safetyContour")]
        public string SafetyContourString
        {
            get => this.SafetyContour?.ToString(CultureInfo.InvariantCulture);
            set => this.SafetyContour = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializeSafetyContourString() => this.SafetyContour != null;

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Safety depth must be greater than or equal to 0.0")]
        public decimal? SafetyDepth { get; set; }
        [XmlAttribute("safetyDepth")]
        public string SafetyDepthString
        {
            get => this.SafetyDepth?.ToString(CultureInfo.InvariantCulture);
            set => this.SafetyDepth = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializeSafetyDepthString() => this.SafetyDepth != null;

        #endregion

        [XmlIgnore]
        public GeometryType? GeometryType { get; set; }
        [XmlAttribute("geometryType")]
        public string GeometryTypeString
        {
            // Writes the enum member name from ToString, which is the text the setter accepts
            // back.
            get => this.GeometryType?.ToString();
            // This Enum.Parse overload is case-sensitive and also accepts a number string; an
            // unknown name throws ArgumentException.
            set => this.GeometryType = string.IsNullOrWhiteSpace(value) ? (GeometryType?)null : (GeometryType)System.Enum.Parse(typeof(GeometryType), value);
        }
        /// <summary>
        /// Leaving the geometry null keeps the geometryType attribute out of the XML.
        /// </summary>
        public bool ShouldSerializeGeometryTypeString() => this.GeometryType != null;

        #region Speed

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Minimum speed must be greater than or equal to 0.0")]
        public decimal? SpeedMin { get; set; }
        [XmlAttribute("speedMin")]
        public string SpeedMinString
        {
            get => this.SpeedMin?.ToString(CultureInfo.InvariantCulture);
            set => this.SpeedMin = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializeSpeedMinString() => this.SpeedMin != null;

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Maximum speed must be greater than or equal to 0.0")]
        public decimal? SpeedMax { get; set; }
        [XmlAttribute("speedMax")]
        public string SpeedMaxString
        {
            get => this.SpeedMax?.ToString(CultureInfo.InvariantCulture);
            set => this.SpeedMax = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializeSpeedMaxString() => this.SpeedMax != null;

        #endregion

        #region Draught

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Forward draught must be greater than or equal to 0.0")]
        public decimal? DraughtForward { get; set; }
        [XmlAttribute("draughtForward")]
        public string DraughtForwardString
        {
            get => this.DraughtForward?.ToString(CultureInfo.InvariantCulture);
            set => this.DraughtForward = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializeDraughtForwardString() => this.DraughtForward != null;

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Aft draught must be greater than or equal to 0.0")]
        public decimal? DraughtAft { get; set; }
        [XmlAttribute("draughtAft")]
        public string DraughtAftString
        {
            get => this.DraughtAft?.ToString(CultureInfo.InvariantCulture);
            set => this.DraughtAft = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializeDraughtAftString() => this.DraughtAft != null;

        #endregion

        #region UKC

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Static UKC must be greater than or equal to 0.0")]
        public decimal? StaticUKC { get; set; }
        [XmlAttribute("staticUKC")]
        public string StaticUKCString
        {
            get => this.StaticUKC?.ToString(CultureInfo.InvariantCulture);
            set => this.StaticUKC = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializeStaticUKCString() => this.StaticUKC != null;

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Dynamic UKC must be greater than or equal to 0.0")]
        public decimal? DynamicUKC { get; set; }
        [XmlAttribute("dynamicUKC")]
        public string DynamicUKCString
        {
            get => this.DynamicUKC?.ToString(CultureInfo.InvariantCulture);
            set => this.DynamicUKC = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializeDynamicUKCString() => this.DynamicUKC != null;

        #endregion

        #region Masthead

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Masthead height must be greater than or equal to 0.0")]
        public decimal? Masthead { get; set; }

        [XmlAttribute("masthead")]
        public string MastheadString
        {
            // A decimal keeps its scale, so a value read as "30.0" is written back as "30.0", not
            // "30".
            get => this.Masthead?.ToString(CultureInfo.InvariantCulture);
            set => this.Masthead = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }
        public bool ShouldSerializeMastheadString() => this.Masthead != null;

        #endregion

        #region Reports

        /// <summary>
        /// The report and note strings are plain attributes with no wrapper: null omits them, but
        /// an empty string is still written as an empty attribute.
        /// </summary>
        [XmlAttribute("legReport")]
        public string LegReport { get; set; }

        [XmlAttribute("legInfo")]
        public string LegInfo { get; set; }

        [XmlAttribute("legNote1")]
        public string LegNote1 { get; set; }

        [XmlAttribute("legNote2")]
        public string LegNote2 { get; set; }

        #endregion
        /// <summary>
        /// True when any leg setting is present, the geometry included. Report and note strings
        /// count only when they have non-whitespace text.
        /// </summary>
        public bool HasNonDefaultValues()
        {
            if (this.StarboardXTD != null) return true;
            if (this.PortsideXTD != null) return true;
            if (this.SafetyContour != null) return true;
            if (this.SafetyDepth != null) return true;
            if (this.GeometryType != null) return true;
            if (this.SpeedMin != null) return true;
            if (this.SpeedMax != null) return true;
            if (this.DraughtForward != null) return true;
            if (this.DraughtAft != null) return true;
            if (this.StaticUKC != null) return true;
            if (this.DynamicUKC != null) return true;
            if (this.Masthead != null) return true;
            // A whitespace-only report or note does not count here, even though it is still
            // written to the XML.
            if (string.IsNullOrWhiteSpace(this.LegReport) == false) return true;
            if (string.IsNullOrWhiteSpace(this.LegInfo) == false) return true;
            if (string.IsNullOrWhiteSpace(this.LegNote1) == false) return true;
            if (string.IsNullOrWhiteSpace(this.LegNote2) == false) return true;
            // Reached only when none of the sixteen checks above found a setting.
            return false;
        }

        #region Unused

        IExtensions ILeg.Extensions { get => null; set { } }

        #endregion
    }
}
