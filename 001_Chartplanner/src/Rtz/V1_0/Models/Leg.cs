/*
 * Holds the per-leg settings of an RTZ 1.0 route: cross-track limits, safety values, speeds,
 * draughts, under-keel clearances, masthead height, geometry type and four text attributes. Each
 * numeric setting is a nullable value that XmlSerializer ignores. A string property mirrors it and
 * is read and written as an attribute, and a ShouldSerialize method drops that attribute while the
 * value is null. Legs never carry extensions, and HasNonDefaultValues reports whether any setting
 * is present.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_0.Models
{
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
	public class Leg : ILeg
	{
		/// <summary>
		/// The Range attributes on these properties only take effect when DataAnnotations
		/// validation runs; XmlSerializer neither checks them nor rejects out-of-range attribute
		/// values on read.
		/// </summary>
		[XmlIgnore]
		[Range(0, 10, ErrorMessage = "Starboard XTD must be between 0.0 and 10.0 nautical miles")]
		public decimal? StarboardXTD { get; set; }

		[XmlAttribute("starboardXTD")]
		public string StarboardXTDString
		{
			// Invariant culture keeps a point as the separator whatever the thread culture is, and
			// decimal keeps its scale, so 0.50 is written as "0.50" rather than "0.5".
			get { return this.StarboardXTD?.ToString(CultureInfo.InvariantCulture); }
			// A missing attribute leaves the value null because the setter never runs, and a blank
			// string also gives null. Text that is not a number makes Decimal.Parse throw
			// FormatException during deserialization.
			set { this.StarboardXTD = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		/// <summary>
		/// XmlSerializer finds this method by the ShouldSerialize prefix plus the property name and
		/// skips the attribute when it returns false.
		/// </summary>
		public bool ShouldSerializeStarboardXTDString()
		{
			return this.StarboardXTD != null;
		}

		[XmlIgnore]
		[Range(0, 10, ErrorMessage = "Portside XTD must be between 0.0 and 10.0 nautical miles")]
		public decimal? PortsideXTD { get; set; }

		[XmlAttribute("portsideXTD")]
		public string PortsideXTDString
		{
			get { return this.PortsideXTD?.ToString(CultureInfo.InvariantCulture); }
			set { this.PortsideXTD = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializePortsideXTDString()
		{
			return this.PortsideXTD != null;
		}

		[XmlIgnore]
		[Range(0, Double.MaxValue, ErrorMessage = "Safety contour must be greater than or equal to 0.0")]
		public decimal? SafetyContour { get; set; }

		[XmlAttribute("safetyContour")]
		public string SafetyContourString
		{
			get { return this.SafetyContour?.ToString(CultureInfo.InvariantCulture); }
			set { this.SafetyContour = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeSafetyContourString()
		{
			return this.SafetyContour != null;
		}

		[XmlIgnore]
		[Range(0, Double.MaxValue, ErrorMessage = "Safety depth must be greater than or equal to 0.0")]
		public decimal? SafetyDepth { get; set; }

		[XmlAttribute("safetyDepth")]
		public string SafetyDepthString
		{
			get { return this.SafetyDepth?.ToString(CultureInfo.InvariantCulture); }
			set { this.SafetyDepth = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeSafetyDepthString()
		{
			return this.SafetyDepth != null;
		}

		[XmlIgnore]
		public GeometryType? GeometryType { get; set; }

		[XmlAttribute("geometryType")]
		public string GeometryTypeString
		{
			// Written as the enum member name; a numeric value with no matching member is written
			// as its digits.
			get { return this.GeometryType?.ToString(); }
			// Enum.Parse is case-sensitive here, so a name in the wrong case throws
			// ArgumentException, while numeric text such as "7" parses even if no member has that
			// value.
			set { this.GeometryType = string.IsNullOrWhiteSpace(value) ? (GeometryType?)null :
						(GeometryType?)Enum.Parse(typeof(GeometryType), value); }
		}
		public bool ShouldSerializeGeometryTypeString()
		{
			return this.GeometryType != null;
		}

		[XmlIgnore]
		[Range(0, Double.MaxValue, ErrorMessage = "Minimum speed must be greater than or equal to 0.0")]
		public decimal? SpeedMin { get; set; }

		[XmlAttribute("speedMin")]
		public string SpeedMinString
		{
			get { return this.SpeedMin?.ToString(CultureInfo.InvariantCulture); }
			set { this.SpeedMin = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeSpeedMinString()
		{
			return this.SpeedMin != null;
		}

		[XmlIgnore]
		[Range(0, Double.MaxValue, ErrorMessage = "Maximum speed must be greater than or equal to 0.0")]
		public decimal? SpeedMax { get; set; }

		[XmlAttribute("speedMax")]
		public string SpeedMaxString
		{
			get { return this.SpeedMax?.ToString(CultureInfo.InvariantCulture); }
			set { this.SpeedMax = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeSpeedMaxString()
		{
			return this.SpeedMax != null;
		}

		[XmlIgnore]
		[Range(0, Double.MaxValue, ErrorMessage = "Forward draught must be greater than or equal to 0.0")]
		public decimal? DraughtForward { get; set; }

		[XmlAttribute("draughtForward")]
		public string DraughtForwardString
		{
			get { return this.DraughtForward?.ToString(CultureInfo.InvariantCulture); }
			set { this.DraughtForward = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeDraughtForwardString()
		{
			return this.DraughtForward != null;
		}

		[XmlIgnore]
		[Range(0, Double.MaxValue, ErrorMessage = "Aft draught must be greater than or equal to 0.0")]
		public decimal? DraughtAft { get; set; }

		[XmlAttribute("draughtAft")]
		public string DraughtAftString
		{
			get { return this.DraughtAft?.ToString(CultureInfo.InvariantCulture); }
			set { this.DraughtAft = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeDraughtAftString()
		{
			return this.DraughtAft != null;
		}

		[XmlIgnore]
		[Range(0, Double.MaxValue, ErrorMessage = "Static UKC must be greater than or equal to 0.0")]
		public decimal? StaticUKC { get; set; }

		[XmlAttribute("staticUKC")]
		public string StaticUKCString
		{
			get { return this.StaticUKC?.ToString(CultureInfo.InvariantCulture); }
			set { this.StaticUKC = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeStaticUKCString()
		{
			return this.StaticUKC != null;
		}

		[XmlIgnore]
		[Range(0, Double.MaxValue, ErrorMessage = "Dynamic UKC must be greater than or equal to 0.0")]
		public decimal? DynamicUKC { get; set; }

		[XmlAttribute("dynamicUKC")]
		public string DynamicUKCString
		{
			get { return this.DynamicUKC?.ToString(CultureInfo.InvariantCulture); }
			set { this.DynamicUKC = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeDynamicUKCString()
		{
			return this.DynamicUKC != null;
		}

		[XmlIgnore]
		[Range(0, Double.MaxValue, ErrorMessage = "Masthead height must be greater than or equal to 0.0")]
		public decimal? Masthead { get; set; }

		[XmlAttribute("masthead")]
		public string MastheadString
		{
			get { return this.Masthead?.ToString(CultureInfo.InvariantCulture); }
			set { this.Masthead = string.IsNullOrWhiteSpace(value) ? (decimal?)null : Decimal.Parse(value, CultureInfo.InvariantCulture); }
		}
		public bool ShouldSerializeMastheadString()
		{
			return this.Masthead != null;
		}

		/// <summary>
		/// The four text attributes have no ShouldSerialize method: a null string is left out, but
		/// an empty string is written as an empty attribute.
		/// </summary>
		[XmlAttribute("legReport")]
		public string LegReport { get; set; }

		[XmlAttribute("legInfo")]
		public string LegInfo { get; set; }

		[XmlAttribute("legNote1")]
		public string LegNote1 { get; set; }

		[XmlAttribute("legNote2")]
		public string LegNote2 { get; set; }

		/*
		 * Member interface implementations
		 */
		IExtensions ILeg.Extensions
		{
			// The getter always returns null and the setter discards its value, so extensions
			// assigned through ILeg do not survive and are never serialized.
			get { return null; }
			set { /* Ignoring extensions on V1.0 legs */ }
		}

		/*
		 * Other methods
		 */
		public bool HasNonDefaultValues()
		{
			// Returns true when any numeric or geometry setting is non-null or any text attribute
			// has a non-whitespace character. For example, a leg whose only setting is LegNote1 =
			// " " still counts as default.
			return StarboardXTD != null
				   || PortsideXTD != null
				   || SafetyContour != null
				   || SafetyDepth != null
				   || GeometryType != null
				   || SpeedMin != null
				   || SpeedMax != null
				   || DraughtForward != null
				   || DraughtAft != null
				   || StaticUKC != null
				   || DynamicUKC != null
				   || Masthead != null
				   || !string.IsNullOrWhiteSpace(LegReport)
				   || !string.IsNullOrWhiteSpace(LegInfo)
				   || !string.IsNullOrWhiteSpace(LegNote1)
				   || !string.IsNullOrWhiteSpace(LegNote2);
		}
	}
}
