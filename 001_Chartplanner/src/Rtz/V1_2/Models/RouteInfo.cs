/*
 * Holds the route-level metadata of an RTZ 1.2 route and maps it to XML attributes. Each optional
 * number or timestamp is kept in a nullable typed property that XmlSerializer ignores. It is
 * paired with a string property that the serializer reads and writes. A matching ShouldSerialize
 * method makes the serializer skip the attribute while the typed value is null. Parsing and
 * formatting use the invariant culture, so a file reads the same under any machine locale. The
 * typed properties carry DataAnnotations limits, but the setters do not check them. Extensions is
 * exposed both as the concrete type and, through IRouteInfo, as IExtensions.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml.Serialization;

using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_2.Models
{
	/// <summary>
	/// Puts the type in the RTZ 1.2 XML namespace, so its elements match documents written under
	/// that namespace.
	/// </summary>
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
	public class RouteInfo : IRouteInfo
	{
		/// <summary>
		/// Only DataAnnotations validation reads Required. XmlSerializer does not enforce it and
		/// simply writes no routeName attribute when the value is null.
		/// </summary>
		[XmlAttribute("routeName")]
		[Required]
		public string RouteName { get; set; }

		[XmlAttribute("routeAuthor")]
		public string RouteAuthor { get; set; }

		[XmlAttribute("routeStatus")]
		public string RouteStatus { get; set; }

		[XmlIgnore]
		public DateTime? ValidityPeriodStart { get; set; }
		[XmlAttribute("validityPeriodStart")]
		public string ValidityPeriodStartString
		{
			// Writes milliseconds and a literal Z after the stored clock time, so 14:05:07.5 comes
			// out as ...T14:05:07.500Z. The value is not converted before it is formatted.
			get => ValidityPeriodStart?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
			// A blank or whitespace attribute reads as null. A trailing Z is kept as UTC rather
			// than turned into local time, so a value written and read back keeps its instant.
			set => ValidityPeriodStart = !string.IsNullOrWhiteSpace(value) ? DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) : (DateTime?) null;
		}
		/// <summary>
		/// XmlSerializer finds this method by naming convention. Returning false leaves
		/// validityPeriodStart out of the output instead of writing an empty attribute.
		/// </summary>
		public bool ShouldSerializeValidityPeriodStartString() => ValidityPeriodStart.HasValue;

		[XmlIgnore]
		public DateTime? ValidityPeriodStop { get; set; }
		[XmlAttribute("validityPeriodStop")]
		public string ValidityPeriodStopString
		{
			get => ValidityPeriodStop?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
			// Parses the same way as the start value: a blank attribute gives null, and any text
			// DateTime.Parse rejects throws and fails the whole read.
			set => ValidityPeriodStop = !string.IsNullOrWhiteSpace(value) ? DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) : (DateTime?) null;
		}
		public bool ShouldSerializeValidityPeriodStopString() => ValidityPeriodStop.HasValue;

		[XmlAttribute("vesselName")]
		public string VesselName { get; set; }

		[XmlIgnore]
		public uint? VesselMMSI { get; set; }
		[XmlAttribute("vesselMMSI")]
		public string VesselMMSIString
		{
			get => VesselMMSI?.ToString(CultureInfo.InvariantCulture);
			// uint.Parse throws on a negative number, on a fraction such as 1.5, or on a value
			// above 4294967295. Such an attribute makes deserialization fail rather than being
			// dropped.
			set => VesselMMSI = !string.IsNullOrWhiteSpace(value) ? uint.Parse(value, CultureInfo.InvariantCulture) : (uint?) null;
		}
		public bool ShouldSerializeVesselMMSIString() => VesselMMSI.HasValue;

		[XmlIgnore]
		public uint? VesselIMO { get; set; }
		[XmlAttribute("vesselIMO")]
		public string VesselIMOString
		{
			get => VesselIMO?.ToString(CultureInfo.InvariantCulture);
			set => VesselIMO = !string.IsNullOrWhiteSpace(value) ? uint.Parse(value, CultureInfo.InvariantCulture) : (uint?) null;
		}
		public bool ShouldSerializeVesselIMOString() => VesselIMO.HasValue;

		[XmlAttribute("vesselVoyage")]
		public string VesselVoyage { get; set; }

		[XmlIgnore]
		[Range(0, uint.MaxValue, ErrorMessage = "Vessel displacement must be greater than or equal to 0")]
		public uint? VesselDisplacement { get; set; }
		[XmlAttribute("vesselDisplacement")]
		public string VesselDisplacementString
		{
			get => VesselDisplacement?.ToString(CultureInfo.InvariantCulture);
			set => VesselDisplacement = !string.IsNullOrWhiteSpace(value) ? uint.Parse(value, CultureInfo.InvariantCulture) : (uint?) null;
		}
		public bool ShouldSerializeVesselDisplacementString() => VesselDisplacement.HasValue;

		[XmlIgnore]
		[Range(0, uint.MaxValue, ErrorMessage = "Vessel cargo must be greater than or equal to 0")]
		public uint? VesselCargo { get; set; }
		[XmlAttribute("vesselCargo")]
		public string VesselCargoString
		{
			get => VesselCargo?.ToString(CultureInfo.InvariantCulture);
			set => VesselCargo = !string.IsNullOrWhiteSpace(value) ? uint.Parse(value, CultureInfo.InvariantCulture) : (uint?) null;
		}
		public bool ShouldSerializeVesselCargoString() => VesselCargo.HasValue;

		[XmlIgnore]
		[Range(0, double.MaxValue, ErrorMessage = "Vessel GM must be greater than or equal to 0")]
		public decimal? VesselGM { get; set; }
		[XmlAttribute("vesselGM")]
		public string VesselGMString
		{
			get => VesselGM?.ToString(CultureInfo.InvariantCulture);
			// decimal.Parse keeps the written scale, so 12.50 reads as 12.50m and is written back
			// as 12.50. A leading minus also parses, and only validation against the Range above
			// would flag it.
			set => VesselGM = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?) null;
		}
		public bool ShouldSerializeVesselGMString() => VesselGM.HasValue;

		[XmlAttribute("optimisationMethod")]
		public string OptimisationMethod { get; set; }

		[XmlIgnore]
		[Range(0, 180, ErrorMessage = "Vessel max roll must be between 0 and 180 degrees")]
		public uint? VesselMaxRoll { get; set; }
		[XmlAttribute("vesselMaxRoll")]
		public string VesselMaxRollString
		{
			get => VesselMaxRoll?.ToString(CultureInfo.InvariantCulture);
			set => VesselMaxRoll = !string.IsNullOrWhiteSpace(value) ? uint.Parse(value, CultureInfo.InvariantCulture) : (uint?) null;
		}
		public bool ShouldSerializeVesselMaxRollString() => VesselMaxRoll.HasValue;

		[XmlIgnore]
		[Range(0, double.MaxValue, ErrorMessage = "Vessel max wave must be greater than or equal to 0")]
		public decimal? VesselMaxWave { get; set; }
		[XmlAttribute("vesselMaxWave")]
		public string VesselMaxWaveString
		{
			get => VesselMaxWave?.ToString(CultureInfo.InvariantCulture);
			set => VesselMaxWave = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?) null;
		}
		public bool ShouldSerializeVesselMaxWaveString() => VesselMaxWave.HasValue;

		[XmlIgnore]
		[Range(0, double.MaxValue, ErrorMessage = "Vessel max wind must be greater than or equal to 0")]
		public decimal? VesselMaxWind { get; set; }
		[XmlAttribute("vesselMaxWind")]
		public string VesselMaxWindString
		{
			get => VesselMaxWind?.ToString(CultureInfo.InvariantCulture);
			set => VesselMaxWind = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?) null;
		}
		public bool ShouldSerializeVesselMaxWindString() => VesselMaxWind.HasValue;

		[XmlIgnore]
		[Range(0, double.MaxValue, ErrorMessage = "Vessel max speed must be greater than or equal to 0")]
		public decimal? VesselSpeedMax { get; set; }
		[XmlAttribute("vesselSpeedMax")]
		public string VesselSpeedMaxString
		{
			get => VesselSpeedMax?.ToString(CultureInfo.InvariantCulture);
			set => VesselSpeedMax = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?) null;
		}
		public bool ShouldSerializeVesselSpeedMaxString() => VesselSpeedMax.HasValue;

		[XmlIgnore]
		[Range(0, double.MaxValue, ErrorMessage = "Vessel service min speed must be greater than or equal to 0")]
		public decimal? VesselServiceMin { get; set; }
		[XmlAttribute("vesselServiceMin")]
		public string VesselServiceMinString
		{
			get => VesselServiceMin?.ToString(CultureInfo.InvariantCulture);
			set => VesselServiceMin = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?) null;
		}
		public bool ShouldSerializeVesselServiceMinString() => VesselServiceMin.HasValue;

		[XmlIgnore]
		[Range(0, double.MaxValue, ErrorMessage = "Vessel service max speed must be greater than or equal to 0")]
		public decimal? VesselServiceMax { get; set; }
		[XmlAttribute("vesselServiceMax")]
		public string VesselServiceMaxString
		{
			get => VesselServiceMax?.ToString(CultureInfo.InvariantCulture);
			set => VesselServiceMax = !string.IsNullOrWhiteSpace(value) ? decimal.Parse(value, CultureInfo.InvariantCulture) : (decimal?) null;
		}
		public bool ShouldSerializeVesselServiceMaxString() => VesselServiceMax.HasValue;

		[XmlAttribute("routeChangesHistory")]
		public string RouteChangesHistory { get; set; }

		[XmlElement("extensions")]
		public Extensions Extensions { get; set; }
		/// <summary>
		/// The explicit implementation lets IRouteInfo expose the interface type while
		/// XmlSerializer sees the concrete Extensions. Setting an IExtensions of another class
		/// throws InvalidCastException, and null is stored as null.
		/// </summary>
		IExtensions IRouteInfo.Extensions
		{
			get => Extensions;
			set => Extensions = (Extensions) value;
		}
	}
}
