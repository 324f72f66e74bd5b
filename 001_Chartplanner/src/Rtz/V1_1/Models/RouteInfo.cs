using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_1.Models
{
    /// <summary>
    /// Top level element of route document.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class RouteInfo : IRouteInfo
    {
        /// <summary>
        /// The name of a route, often called route name.This text string should
        /// be interpreted to the user when a route is presented.
        /// </summary>
        [XmlAttribute("routeName")]
        [Required]
        public string RouteName { get; set; }

        /// <summary>
        /// The name of the route planner or the entity making the route plan.
        /// </summary>
        [XmlAttribute("routeAuthor")]
        public string RouteAuthor { get; set; }

        /// <summary>
        /// The  current  status  of  the  route,  the  value  is  defined  as  a  string(short text)
        /// and is thus not restricted in what can be expressed.
        /// </summary>
        [XmlAttribute("routeStatus")]
        public string RouteStatus { get; set; }

        /// <summary>
        /// Time stamp for the start of the period for which the route is valid.
        /// </summary>
        [XmlIgnore]
        public DateTime? ValidityPeriodStart { get; set; }

        /// <summary>
        /// Time stamp for the start of the period for which the route is valid as string.
        /// </summary>
        [XmlAttribute("validityPeriodStart")]
        public string ValidityPeriodStartString
        {
            // The custom format writes the letter Z as plain text and does no UTC conversion, so
            // the clock value is written exactly as stored. "fff" keeps only milliseconds: a
            // stored 12:00:00.1234567 is written as 12:00:00.123Z.
            get { return ValidityPeriodStart?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Null, empty or whitespace-only text reads back as null. That pairs with the
                // ShouldSerialize method, so an absent attribute and a blank one both mean "not
                // known". Text ending in Z is parsed and kept as UTC, with Kind Utc, so it reads
                // back as the same instant on any machine. Unparsable text throws
                // FormatException, which XmlSerializer surfaces wrapped in an
                // InvalidOperationException.
                ValidityPeriodStart = !string.IsNullOrWhiteSpace(value)
                    ? DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal)
                    : null as DateTime?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeValidityPeriodStartString()
        {
            // Returning false makes XmlSerializer leave the attribute out entirely rather than
            // write it empty. The format treats a missing attribute as "not known" and does not
            // allow empty strings.
            return ValidityPeriodStart.HasValue;
        }

        /// <summary>
        /// Time stamp for the end of the period for which the route is valid.
        /// </summary>
        [XmlIgnore]
        public DateTime? ValidityPeriodStop { get; set; }

        /// <summary>
        /// Time stamp for the end of the period for which the route is valid as string.
        /// </summary>
        [XmlAttribute("validityPeriodStop")]
        public string ValidityPeriodStopString
        {
            // Same rules as the start time: the literal Z is appended without any conversion to
            // UTC, and anything below a millisecond is dropped.
            get { return ValidityPeriodStop?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Blank text becomes null. A trailing Z yields a UTC value, and malformed text
                // throws during deserialization.
                ValidityPeriodStop = !string.IsNullOrWhiteSpace(value)
                    ? DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal)
                    : null as DateTime?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeValidityPeriodStopString()
        {
            // Keeps the attribute out of the output while the stop time is unknown.
            return ValidityPeriodStop.HasValue;
        }

        /// <summary>
        /// The name of the ship.
        /// If this is not known the attribute should not be included in the element,
        /// i.e. no empty strings are allowed.
        /// </summary>
        [XmlAttribute("vesselName")]
        public string VesselName { get; set; }

        /// <summary>
        /// Unique number for the ship  assigned  in  line  with the  rules  of  the
        /// International  Telecommunication  Union(ITU).If  this  is  not  known
        /// the attribute should not be included in the element.
        /// </summary>
        [XmlIgnore]
        public uint? VesselMMSI { get; set; }

        /// <summary>
        /// Unique number for the ship  assigned  in  line  with the  rules  of  the
        /// International  Telecommunication  Union(ITU) as string.
        /// If  this  is  not  known  the attribute should not be included in the element.
        /// </summary>
        [XmlAttribute("vesselMMSI")]
        public string VesselMMSIString
        {
            // Invariant culture keeps the digits free of group separators, whatever the machine's
            // regional settings.
            get { return VesselMMSI?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set {
                // Parsed as an unsigned 32-bit value. A leading minus on a non-zero number, or
                // anything above 4294967295, throws OverflowException, and non-digits throw
                // FormatException. Surrounding whitespace and a leading plus sign are accepted.
                VesselMMSI = !string.IsNullOrWhiteSpace(value)
                    ? uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as uint?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselMMSIString()
        {
            // An unknown MMSI is omitted rather than written as an empty attribute.
            return VesselMMSI.HasValue;
        }

        /// <summary>
        /// The IMO ship identification number as defined in IMO Resolution A.600(15) and MEPC.1/Circ.471.
        /// If this is not known the attribute should not be included in the element.
        /// </summary>
        [XmlIgnore]
        public uint? VesselIMO { get; set; }

        /// <summary>
        /// The IMO ship identification number as defined in IMO Resolution A.600(15) and MEPC.1/Circ.471 as string.
        /// If this is not known the attribute should not be included in the element.
        /// </summary>
        [XmlAttribute("vesselIMO")]
        public string VesselIMOString
        {
            get { return VesselIMO?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Same parsing rules as the MMSI: a negative number or one above 4294967295
                // throws, and blank text gives null.
                VesselIMO = !string.IsNullOrWhiteSpace(value)
                    ? uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as uint?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselIMOString()
        {
            // An unknown IMO number is omitted.
            return VesselIMO.HasValue;
        }

        /// <summary>
        /// The vessel voyage as given by the signaller.
        /// </summary>
        [XmlAttribute("vesselVoyage")]
        public string VesselVoyage { get; set; }

        /// <summary>
        /// Displacement of vessel in tonnes. If this is not known the attribute should not be
        /// included in the element.
        /// </summary>
        [XmlIgnore]
        [Range( 0, UInt32.MaxValue, ErrorMessage = "Vessel displacement must be greater than or equal to 0" )]
        public uint? VesselDisplacement { get; set; }

        /// <summary>
        /// Displacement of vessel in tonnes S string. If this is not known the attribute should not be
        /// included in the element.
        /// </summary>
        [XmlAttribute("vesselDisplacement")]
        public string VesselDisplacementString
        {
            // The Range attribute on the number is only checked by DataAnnotations validation,
            // never by this setter or by deserialization.
            get { return VesselDisplacement?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Blank text gives null, and an out-of-range value throws OverflowException while
                // the document is read.
                VesselDisplacement = !string.IsNullOrWhiteSpace(value)
                    ? uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as uint?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselDisplacementString()
        {
            // Unknown displacement is omitted from the output.
            return VesselDisplacement.HasValue;
        }

        /// <summary>
        /// Weight of cargo, in tonnes. If this is not known the attribute should not be included
        /// in the element.
        /// </summary>
        [XmlIgnore]
        [Range( 0, UInt32.MaxValue, ErrorMessage = "Vessel cargo must be greater than or equal to 0" )]
        public uint? VesselCargo { get; set; }

        /// <summary>
        /// Weight of cargo, in tonnes as string. If this is not known the attribute should not be included
        /// in the element.
        /// </summary>
        [XmlAttribute("vesselCargo")]
        public string VesselCargoString
        {
            get { return VesselCargo?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Negative or oversized cargo text fails here with OverflowException, before any
                // Range validation could run.
                VesselCargo = !string.IsNullOrWhiteSpace(value)
                    ? uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as uint?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselCargoString()
        {
            // Unknown cargo weight is omitted from the output.
            return VesselCargo.HasValue;
        }

        /// <summary>
        /// Vessel specified metacentric height, in meters. If this is not known the attribute
        /// should not be included in the element.
        /// </summary>
        [XmlIgnore]
        [Range( 0, Double.MaxValue, ErrorMessage = "Vessel GM must be greater than or equal to 0" )]
        public decimal? VesselGM { get; set; }

        /// <summary>
        /// Vessel specified metacentric height, in meters as string. If this is not known the attribute
        /// should not be included in the element.
        /// </summary>
        [XmlAttribute("vesselGM")]
        public string VesselGMString
        {
            // Decimal keeps trailing zeros, so "2.50" read in is written back as "2.50". The
            // invariant culture always uses a dot as the decimal separator.
            get { return VesselGM?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Default NumberStyles.Number accepts a sign, a dot and comma group separators,
                // but no exponent: "1e3" throws FormatException. A negative value parses without
                // error and is only rejected by Range validation, which compares it as a double.
                VesselGM = !string.IsNullOrWhiteSpace(value)
                    ? decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as decimal?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselGMString()
        {
            // Unknown GM is omitted from the output.
            return VesselGM.HasValue;
        }

        /// <summary>
        /// Controls which algorithm should be used for calculation of the route.
        /// </summary>
        [XmlAttribute("optimisationMethod")]
        public string OptimisationMethod { get; set; }

        /// <summary>
        /// Vessel specified max roll, in degrees.
        /// </summary>
        [XmlIgnore]
        [Range( 0, 180, ErrorMessage = "Vessel max roll must be between 0 and 180 degrees" )]
        public uint? VesselMaxRoll { get; set; }

        /// <summary>
        /// Vessel specified max roll, in degrees as string. 
        /// </summary>
        [XmlAttribute("vesselMaxRoll")]
        public string VesselMaxRollString
        {
            // The 0–180 Range only applies when the object is validated. Deserialization stores
            // any uint, so 200 is accepted here.
            get { return VesselMaxRoll?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Blank text gives null, and a value above 4294967295 throws.
                VesselMaxRoll = !string.IsNullOrWhiteSpace(value)
                    ? uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as uint?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselMaxRollString()
        {
            // Unknown max roll is omitted from the output.
            return VesselMaxRoll.HasValue;
        }

        /// <summary>
        /// Vessel specified max wave, in meters. If this is not known the attribute
        /// should not be included in the element.
        /// </summary>
        [XmlIgnore]
        [Range( 0, Double.MaxValue, ErrorMessage = "Vessel max wave must be greater than or equal to 0" )]
        public decimal? VesselMaxWave { get; set; }

        /// <summary>
        /// Vessel specified max wave, in meters as string. If this is not known the attribute
        /// should not be included in the element.
        /// </summary>
        [XmlAttribute("vesselMaxWave")]
        public string VesselMaxWaveString
        {
            get { return VesselMaxWave?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Same decimal rules as GM: no exponent, comma group separators allowed, and a
                // negative value is kept until validation.
                VesselMaxWave = !string.IsNullOrWhiteSpace(value)
                    ? decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as decimal?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselMaxWaveString()
        {
            // Unknown max wave is omitted from the output.
            return VesselMaxWave.HasValue;
        }

        /// <summary>
        /// Vessel specified max wind, in meters per second. If this is not known the attribute
        /// should not be included in the element.
        /// </summary>
        [XmlIgnore]
        [Range( 0, Double.MaxValue, ErrorMessage = "Vessel max wind must be greater than or equal to 0" )]
        public decimal? VesselMaxWind { get; set; }

        /// <summary>
        /// Vessel specified max wind, in meters per second as string. If this is not known the attribute
        /// should not be included in the element.
        /// </summary>
        [XmlAttribute("vesselMaxWind")]
        public string VesselMaxWindString
        {
            get { return VesselMaxWind?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Same decimal parsing as the other vessel limits, so blank text gives null.
                VesselMaxWind = !string.IsNullOrWhiteSpace(value)
                    ? decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as decimal?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselMaxWindString()
        {
            // Unknown max wind is omitted from the output.
            return VesselMaxWind.HasValue;
        }

        /// <summary>
        /// Vessel specific max speed, in meters per second. THIS IS NOT THE ACTUAL SPEED!
        /// </summary>
        [XmlIgnore]
        [Range( 0, Double.MaxValue, ErrorMessage = "Vessel max speed must be greater than or equal to 0" )]
        public decimal? VesselSpeedMax { get; set; }

        /// <summary>
        /// Vessel specific max speed, in meters per second as string. THIS IS NOT THE ACTUAL SPEED!
        /// </summary>
        [XmlAttribute("vesselSpeedMax")]
        public string VesselSpeedMaxString
        {
            get { return VesselSpeedMax?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Parsed with the invariant culture, so a comma used as a decimal separator is
                // read as a group separator: "1,5" becomes 15.
                VesselSpeedMax = !string.IsNullOrWhiteSpace(value)
                    ? decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as decimal?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselSpeedMaxString()
        {
            // Unknown max speed is omitted from the output.
            return VesselSpeedMax.HasValue;
        }

        /// <summary>
        /// Vessel specific service min speed, in meters per second. THIS IS NOT THE ACTUAL SPEED!
        /// </summary>
        [XmlIgnore]
        [Range( 0, Double.MaxValue, ErrorMessage = "Vessel service min speed must be greater than or equal to 0" )]
        public decimal? VesselServiceMin { get; set; }

        /// <summary>
        /// Vessel specific service min speed, in meters per second as string. THIS IS NOT THE ACTUAL SPEED!
        /// </summary>
        [XmlAttribute("vesselServiceMin")]
        public string VesselServiceMinString
        {
            get { return VesselServiceMin?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Same decimal rules as the other speeds.
                VesselServiceMin = !string.IsNullOrWhiteSpace(value)
                    ? decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as decimal?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselServiceMinString()
        {
            // Unknown service min speed is omitted from the output.
            return VesselServiceMin.HasValue;
        }

        /// <summary>
        /// Vessel specific service max speed, in meters per second. If this is not known the attribute
        /// should not be included in the element
        /// </summary>
        [XmlIgnore]
        [Range( 0, Double.MaxValue, ErrorMessage = "Vessel service max speed must be greater than or equal to 0" )]
        public decimal? VesselServiceMax { get; set; }

        /// <summary>
        /// Vessel specific service max speed, in meters per second as string.If this is not known the attribute
        /// should not be included in the element.
        /// </summary>
        [XmlAttribute("vesselServiceMax")]
        public string VesselServiceMaxString
        {
            get { return VesselServiceMax?.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set
            {
                // Nothing here checks this value against the service min speed or the max speed.
                VesselServiceMax = !string.IsNullOrWhiteSpace(value)
                    ? decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture)
                    : null as decimal?;
            }
        }

        /// <summary>
        /// Used by XmlSerializer to determine if serialization should occur.
        /// </summary>
        public bool ShouldSerializeVesselServiceMaxString()
        {
            // Unknown service max speed is omitted from the output.
            return VesselServiceMax.HasValue;
        }

        /// <summary>
        /// Changes which are done to the route and the user who made the changes.
        /// Format is a comma-separated list of ROLE=user pairs.
        /// </summary>
        [XmlAttribute("routeChangesHistory")]
        public string RouteChangesHistory { get; set; }

        /// <summary>
        /// Protocol-specific data as defined by extensions.
        /// </summary>
        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        /// <summary>
        /// Protocol-specific data as defined by extensions.
        /// </summary>
        IExtensions IRouteInfo.Extensions
        {
            // Returns the same object as the public Extensions property, so the two views never
            // diverge.
            get => Extensions;
            // A direct cast, so assigning any other IExtensions implementation throws
            // InvalidCastException. Null passes through.
            set => Extensions = (Extensions)value;
        }
    }
}
