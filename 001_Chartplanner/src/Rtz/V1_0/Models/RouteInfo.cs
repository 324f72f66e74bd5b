/*
 * Holds the attributes and extensions of an RTZ 1.0 routeInfo element in a form XmlSerializer can
 * read and write. Each numeric or date field is kept as a nullable typed property hidden from the
 * serializer. A paired string property carries the XML attribute and converts text to and from the
 * typed value. A matching ShouldSerialize method drops the attribute when the typed value is null.
 * The Required and Range attributes are only checked when DataAnnotations validation is run, not
 * during XML reading.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_0.Models
{
    /// <summary>
    /// The XmlType namespace places this type's content in the RTZ 1.0 namespace, so documents
    /// using another namespace URI will not bind to these members.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
    public class RouteInfo : IRouteInfo
    {
        #region XML information<routeInfo>

        /// <summary>
        /// XmlSerializer does not enforce Required, so a document without routeName still loads
        /// with RouteName left null until a Validator checks the object.
        /// </summary>
        [XmlAttribute("routeName")]
        [Required]
        public string RouteName { get; set; }

        [XmlAttribute("routeAuthor")]
        public string RouteAuthor { get; set; }

        [XmlAttribute("routeStatus")]
        public string RouteStatus { get; set; }

        /// <summary>
        /// Typed value used by code; only the string property below reaches the XML, so setting
        /// either one updates the same stored instant.
        /// </summary>
        [XmlIgnore]
        public DateTime? ValidityPeriodStart { get; set; }
        [XmlAttribute("validityPeriodStart")]
        public string ValidityPeriodStartString
        {
            // The T and Z are written as literal text and the stored clock fields are not
            // converted, so a value set from code is written exactly as held.
            get => ValidityPeriodStart?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            // Parsed with the invariant culture and kept in UTC, so a trailing Z reads back as the
            // same instant on any machine. Blank or whitespace text becomes null; unparseable text throws.
            set => ValidityPeriodStart = string.IsNullOrWhiteSpace(value) ? (DateTime?)null : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// XmlSerializer finds this method by the name ShouldSerialize plus the property name. When
        /// it returns false the attribute is left out rather than written empty, so renaming the
        /// string property without renaming this method brings back empty attributes.
        /// </summary>
        public bool ShouldSerializeValidityPeriodStartString() => ValidityPeriodStart != null;

        
        [XmlIgnore]
        public DateTime? ValidityPeriodStop { get; set; }
        [XmlAttribute("validityPeriodStop")]
        public string ValidityPeriodStopString
        {
            get => ValidityPeriodStop?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            // Same rules as the start time: invariant culture, adjusted to UTC, blank text reads
            // as null and text that cannot be parsed throws.
            set => ValidityPeriodStop = string.IsNullOrWhiteSpace(value) ? (DateTime?)null : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        public bool ShouldSerializeValidityPeriodStopString() => ValidityPeriodStop != null;

        [XmlAttribute("vesselName")]
        public string VesselName { get; set; }

        [XmlIgnore]
        public uint? VesselMMSI { get; set; }
        [XmlAttribute("vesselMMSI")]
        public string VesselMMSIString
        {
            get => VesselMMSI?.ToString();
            // uint.Parse uses the current culture and integer style. For example, "123" gives 123
            // and blank text gives null, while "-5" or "4294967296" throw an OverflowException and
            // "abc" throws a FormatException, failing the whole deserialization.
            set => VesselMMSI = string.IsNullOrWhiteSpace(value) ? (uint?)null : uint.Parse(value);
        }

        public bool ShouldSerializeVesselMMSIString() => VesselMMSI != null;

        [XmlIgnore]
        public uint? VesselIMO { get; set; }
        [XmlAttribute("vesselIMO")]
        public string VesselIMOString
        {
            get => VesselIMO?.ToString();
            set => VesselIMO = string.IsNullOrWhiteSpace(value) ? (uint?)null : uint.Parse(value);
        }

        public bool ShouldSerializeVesselIMOString() => VesselIMO != null;

        [XmlAttribute("vesselVoyage")]
        public string VesselVoyage { get; set; }

        /// <summary>
        /// A uint can never be below 0, so for a non-null value the Range check only matters as a
        /// declared rule. A null value passes validation.
        /// </summary>
        [XmlIgnore]
        [Range(0, uint.MaxValue, ErrorMessage = "Vessel displacement must be greater than or equal to 0")]
        public uint? VesselDisplacement { get; set; }
        [XmlAttribute("vesselDisplacement")]
        public string VesselDisplacementString
        {
            get => VesselDisplacement?.ToString();
            set => VesselDisplacement = string.IsNullOrWhiteSpace(value) ? (uint?)null : uint.Parse(value);
        }

        public bool ShouldSerializeVesselDisplacementString() => VesselDisplacement != null;

        [XmlIgnore]
        [Range(0, uint.MaxValue, ErrorMessage = "Vessel cargo must be greater than or equal to 0")]
        public uint? VesselCargo { get; set; }
        [XmlAttribute("vesselCargo")]
        public string VesselCargoString
        {
            get => VesselCargo?.ToString();
            set => VesselCargo = string.IsNullOrWhiteSpace(value) ? (uint?)null : uint.Parse(value);
        }

        public bool ShouldSerializeVesselCargoString() => VesselCargo != null;

        /// <summary>
        /// Decimal text is read and written with the invariant culture, so "0.85" parses to 0.85
        /// even on a machine whose locale uses a comma decimal separator, and it is written back as
        /// "0.85".
        /// </summary>
        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Vessel GM must be greater than or equal to 0")]
        public decimal? VesselGM { get; set; }
        [XmlAttribute("vesselGM")]
        public string VesselGMString
        {
            get => VesselGM?.ToString(CultureInfo.InvariantCulture);
            set => VesselGM = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeVesselGMString() => VesselGM != null;

        [XmlAttribute("optimisationMethod")]
        public string OptimisationMethod { get; set; }

        /// <summary>
        /// The 0 to 180 limit is only checked by validation. Parsing accepts "200" as 200 and the
        /// getter writes it back unchanged.
        /// </summary>
        [XmlIgnore]
        [Range(0, 180, ErrorMessage = "Vessel max roll must be between 0 and 180 degrees")]
        public uint? VesselMaxRoll { get; set; }
        [XmlAttribute("vesselMaxRoll")]
        public string VesselMaxRollString
        {
            get => VesselMaxRoll?.ToString();
            set => VesselMaxRoll = string.IsNullOrWhiteSpace(value) ? (uint?)null : uint.Parse(value);
        }

        public bool ShouldSerializeVesselMaxRollString() => VesselMaxRoll != null;

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Vessel max wave must be greater than or equal to 0")]
        public decimal? VesselMaxWave { get; set; }
        [XmlAttribute("vesselMaxWave")]
        public string VesselMaxWaveString
        {
            get => VesselMaxWave?.ToString(CultureInfo.InvariantCulture);
            set => VesselMaxWave = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeVesselMaxWaveString() => VesselMaxWave != null;

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Vessel max wind must be greater than or equal to 0")]
        public decimal? VesselMaxWind { get; set; }
        [XmlAttribute("vesselMaxWind")]
        public string VesselMaxWindString
        {
            get => VesselMaxWind?.ToString(CultureInfo.InvariantCulture);
            set => VesselMaxWind = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeVesselMaxWindString() => VesselMaxWind != null;

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Vessel max speed must be greater than or equal to 0")]
        public decimal? VesselSpeedMax { get; set; }
        [XmlAttribute("vesselSpeedMax")]
        public string VesselSpeedMaxString
        {
            get => VesselSpeedMax?.ToString(CultureInfo.InvariantCulture);
            set => VesselSpeedMax = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeVesselSpeedMaxString() => VesselSpeedMax != null;

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Vessel service min speed must be greater than or equal to 0")]
        public decimal? VesselServiceMin { get; set; }
        [XmlAttribute("vesselServiceMin")]
        public string VesselServiceMinString
        {
            get => VesselServiceMin?.ToString(CultureInfo.InvariantCulture);
            set => VesselServiceMin = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeVesselServiceMinString() => VesselServiceMin != null;

        [XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Vessel service max speed must be greater than or equal to 0")]
        public decimal? VesselServiceMax { get; set; }
        [XmlAttribute("vesselServiceMax")]
        public string VesselServiceMaxString
        {
            get => VesselServiceMax?.ToString(CultureInfo.InvariantCulture);
            set => VesselServiceMax = string.IsNullOrWhiteSpace(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeVesselServiceMaxString() => VesselServiceMax != null;

        [XmlAttribute("routeChangesHistory")]
        public string RouteChangesHistory { get; set; }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }
        /// <summary>
        /// Setting this through IRouteInfo casts to the concrete Extensions type. Null passes
        /// through, but any other IExtensions implementation throws an InvalidCastException.
        /// </summary>
        IExtensions IRouteInfo.Extensions { get => Extensions; set => Extensions = (Extensions)value; }


        #endregion
    }
}
