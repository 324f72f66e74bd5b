/*
 * Maps one RTZ 1.1 schedule entry, and the list that holds such entries, to XML attributes and
 * elements for XmlSerializer. Each typed value lives in a nullable property marked XmlIgnore. A
 * string twin does the text conversion, and a ShouldSerialize method beside it leaves unset values
 * out. Times are written in a fixed UTC pattern, durations in ISO 8601 form and numbers in
 * invariant culture. Reading goes back through the same twins, with every duration routed through
 * ParseDuration. Explicit interface members let callers work through the common interfaces while
 * the serializer sees the concrete types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_1.Models
{
    /// <summary>
    /// ScheduleElement element (v1.1)
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class ScheduleElement : IScheduleElement
    {
        /// <summary>
        /// WaypointId attribute
        /// </summary>
        [XmlAttribute("waypointId")]
        [Required]
        public uint WaypointId { get; set; }

        /// <summary>
        /// ETD attribute
        /// </summary>
        [XmlIgnore]
        public DateTime? ETD { get; set; }

        /// <summary>
        /// XmlSerializer reads and writes this string twin instead of ETD. An unset time gives null
        /// on get, and a blank attribute clears ETD on set.
        /// </summary>
        [XmlAttribute("etd")]
        public string ETDString
        {
            // Formats with invariant culture to millisecond precision. The Z is literal text and
            // nothing is converted here, so ETD has to hold UTC already for the output to be
            // right; the setter below guarantees that.
            get => ETD?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);

            // AssumeUniversal treats text with no offset as UTC, and AdjustToUniversal shifts text
            // with an offset to UTC. Either way the stored DateTime has Kind Utc. Malformed text
            // throws FormatException from DateTime.Parse.
            set => ETD = string.IsNullOrWhiteSpace(value) ? null : (DateTime?)DateTime.Parse(value, null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// XmlSerializer calls this by naming convention before writing ETDString. Returning false
        /// omits the etd attribute altogether.
        /// </summary>
        public bool ShouldSerializeETDString() => ETD.HasValue;

        /// <summary>
        /// ETDWindowBefore attribute
        /// </summary>
        [XmlIgnore]
        public TimeSpan? ETDWindowBefore { get; set; }

        /// <summary>
        /// The window is stored as a TimeSpan and converted only at the XML boundary. A blank
        /// attribute leaves it null rather than zero.
        /// </summary>
        [XmlAttribute("etdWindowBefore")]
        public string ETDWindowBeforeString
        {
            // Writes the ISO 8601 form, e.g. "PT21H20M" or "P1DT2H". ParseDuration reads this form
            // back, together with the TimeSpan constant format, e.g. "21:20:00".
            get => ETDWindowBefore is TimeSpan t ? XmlConvert.ToString(t) : null;

            set => ETDWindowBefore = string.IsNullOrWhiteSpace(value) ? null : (TimeSpan?)ParseDuration(value);
        }

        public bool ShouldSerializeETDWindowBeforeString() => ETDWindowBefore.HasValue;

        /// <summary>
        /// ETDWindowAfter attribute
        /// </summary>
        [XmlIgnore]
        public TimeSpan? ETDWindowAfter { get; set; }

        /// <summary>
        /// Same round trip as the window before departure: written by XmlConvert, read back through
        /// ParseDuration.
        /// </summary>
        [XmlAttribute("etdWindowAfter")]
        public string ETDWindowAfterString
        {
            get => ETDWindowAfter is TimeSpan t ? XmlConvert.ToString(t) : null;

            set => ETDWindowAfter = string.IsNullOrWhiteSpace(value) ? null : (TimeSpan?)ParseDuration(value);
        }

        public bool ShouldSerializeETDWindowAfterString() => ETDWindowAfter.HasValue;

        /// <summary>
        /// ETA attribute
        /// </summary>
        [XmlIgnore]
        public DateTime? ETA { get; set; }

        [XmlAttribute("eta")]
        public string ETAString
        {
            // Uses the same fixed pattern as ETDString, so eta keeps millisecond precision and a
            // trailing Z.
            get => ETA?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);

            // Parsed with the same UTC rules as ETD, so both times share one time base.
            set => ETA = string.IsNullOrWhiteSpace(value) ? null : (DateTime?)DateTime.Parse(value, null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
        }

        public bool ShouldSerializeETAString() => ETA.HasValue;

        /// <summary>
        /// ETAWindowBefore attribute
        /// </summary>
        [XmlIgnore]
        public TimeSpan? ETAWindowBefore { get; set; }

        [XmlAttribute("etaWindowBefore")]
        public string ETAWindowBeforeString
        {
            // Written in the ISO 8601 form, as the window before departure.
            get => ETAWindowBefore is TimeSpan t ? XmlConvert.ToString(t) : null;

            // Because ParseDuration accepts both ISO 8601 and the TimeSpan constant form, either
            // spelling in a file loads.
            set => ETAWindowBefore = string.IsNullOrWhiteSpace(value) ? null : (TimeSpan?)ParseDuration(value);
        }

        public bool ShouldSerializeETAWindowBeforeString() => ETAWindowBefore.HasValue;

        /// <summary>
        /// ETAWindowAfter attribute
        /// </summary>
        [XmlIgnore]
        public TimeSpan? ETAWindowAfter { get; set; }

        [XmlAttribute("etaWindowAfter")]
        public string ETAWindowAfterString
        {
            get => ETAWindowAfter is TimeSpan t ? XmlConvert.ToString(t) : null;

            set => ETAWindowAfter = string.IsNullOrWhiteSpace(value) ? null : (TimeSpan?)ParseDuration(value);
        }

        public bool ShouldSerializeETAWindowAfterString() => ETAWindowAfter.HasValue;

        /// <summary>
        /// Stay attribute
        /// </summary>
        [XmlIgnore]
        public TimeSpan? Stay { get; set; }

        /// <summary>
        /// Stay uses the same duration conversion as the four windows. Its ShouldSerialize method
        /// sits below the parsing helpers.
        /// </summary>
        [XmlAttribute("stay")]
        public string StayString
        {
            get => Stay is TimeSpan t ? XmlConvert.ToString(t) : null;

            set => Stay = string.IsNullOrWhiteSpace(value) ? null : (TimeSpan?)ParseDuration(value);
        }

        /// <summary>
        /// Parse duration string in either .NET TimeSpan format or ISO 8601 format
        /// </summary>
        private static TimeSpan ParseDuration(string duration)
        {
            // Blank input yields a zero duration. The property setters in this class check for
            // blank first and store null instead.
            if (string.IsNullOrWhiteSpace(duration))
                return TimeSpan.Zero;

            // Check if it's ISO 8601 format (starts with "PT")
            if (duration.StartsWith("PT"))
            {
                // Only text starting exactly with PT takes the hand-written parser, e.g.
                // PT21H20M00S. Text with a day part or a leading sign falls through to the next
                // branch.
                return ParseIso8601Duration(duration);
            }

            // ISO 8601 durations with a date part or a sign (P1DT2H, -PT1H)
            if (duration.TrimStart('-').StartsWith("P"))
            {
                // XmlConvert handles the full xsd:duration syntax, e.g. P1DT2H gives 26 hours and
                // -PT1H gives minus one hour. It throws FormatException on malformed text.
                return XmlConvert.ToTimeSpan(duration);
            }
            
            // Otherwise, assume .NET TimeSpan format (HH:mm:ss, d.HH:mm:ss.fffffff)
            return TimeSpan.Parse(duration);
        }

        /// <summary>
        /// Parse ISO 8601 duration format (PT21H20M00S)
        /// </summary>
        private static TimeSpan ParseIso8601Duration(string iso8601Duration)
        {
            // Remove "PT" prefix
            if (!iso8601Duration.StartsWith("PT"))
                throw new FormatException("Invalid ISO 8601 duration format: " + iso8601Duration);

            // Dropping the PT prefix leaves the loop only number and designator pairs, e.g.
            // 21H20M00S.
            string remaining = iso8601Duration.Substring(2);
            int hours = 0, minutes = 0;
            double seconds = 0;

            // Parse hours, minutes and seconds
            string numStr = "";
            // Digits and dots collect in numStr until a designator letter claims them. Any other
            // character is skipped, and a trailing number with no letter after it is discarded.
            for (int i = 0; i < remaining.Length; i++)
            {
                char c = remaining[i];
                if (char.IsDigit(c) || c == '.')
                {
                    numStr += c;
                }
                else if (c == 'H')
                {
                    if (!string.IsNullOrEmpty(numStr))
                    {
                        // int.Parse is used for hours, so a fractional hour such as PT1.5H throws
                        // FormatException.
                        hours = int.Parse(numStr, System.Globalization.CultureInfo.InvariantCulture);
                        numStr = "";
                    }
                }
                else if (c == 'M')
                {
                    if (!string.IsNullOrEmpty(numStr))
                    {
                        // Minutes follow the same integer rule. If M appears twice, the later
                        // value overwrites the earlier one.
                        minutes = int.Parse(numStr, System.Globalization.CultureInfo.InvariantCulture);
                        numStr = "";
                    }
                }
                else if (c == 'S')
                {
                    if (!string.IsNullOrEmpty(numStr))
                    {
                        // Seconds go through double.Parse, so they may carry a fraction, e.g.
                        // 00.5.
                        seconds = double.Parse(numStr, System.Globalization.CultureInfo.InvariantCulture);
                        numStr = "";
                    }
                }
            }

            // The int cast drops any fraction of a second, so PT1.5S becomes one second. Hours
            // above 23 are accepted and carry into days, e.g. PT25H gives 1 day 1 hour.
            return new TimeSpan(hours, minutes, (int)seconds);
        }

        public bool ShouldSerializeStayString() => Stay.HasValue;

        /// <summary>
        /// Speed attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, double.MaxValue, ErrorMessage = "Speed must be greater than or equal to 0")]
        public decimal? Speed { get; set; }

        /// <summary>
        /// Invariant culture on both sides keeps a dot as the decimal separator, so 12.5 reads and
        /// writes the same under any machine locale.
        /// </summary>
        [XmlAttribute("speed")]
        public string SpeedString
        {
            get => Speed?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // The Range attribute on Speed is not checked here. A negative string parses and is
            // stored, and only a DataAnnotations validation run reports it.
            set => Speed = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeSpeedString() => Speed.HasValue;

        /// <summary>
        /// SpeedWindow attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, double.MaxValue, ErrorMessage = "Speed window must be greater than or equal to 0")]
        public decimal? SpeedWindow { get; set; }

        [XmlAttribute("speedWindow")]
        public string SpeedWindowString
        {
            get => SpeedWindow?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => SpeedWindow = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeSpeedWindowString() => SpeedWindow.HasValue;

        /// <summary>
        /// WindSpeed attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, double.MaxValue, ErrorMessage = "Wind speed must be greater than or equal to 0")]
        public decimal? WindSpeed { get; set; }

        [XmlAttribute("windSpeed")]
        public string WindSpeedString
        {
            get => WindSpeed?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => WindSpeed = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeWindSpeedString() => WindSpeed.HasValue;

        /// <summary>
        /// WindDirection attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, 359.999999, ErrorMessage = "Wind direction must be between 0.0 and 360.0 degrees")]
        public decimal? WindDirection { get; set; }

        /// <summary>
        /// The direction range tops out at 359.999999, so 360 parses here but fails validation.
        /// </summary>
        [XmlAttribute("windDirection")]
        public string WindDirectionString
        {
            get => WindDirection?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => WindDirection = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeWindDirectionString() => WindDirection.HasValue;

        /// <summary>
        /// CurrentSpeed attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, double.MaxValue, ErrorMessage = "Current speed must be greater than or equal to 0")]
        public decimal? CurrentSpeed { get; set; }

        [XmlAttribute("currentSpeed")]
        public string CurrentSpeedString
        {
            get => CurrentSpeed?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => CurrentSpeed = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeCurrentSpeedString() => CurrentSpeed.HasValue;

        /// <summary>
        /// CurrentDirection attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, 359.999999, ErrorMessage = "Current direction must be between 0.0 and 360.0 degrees")]
        public decimal? CurrentDirection { get; set; }

        [XmlAttribute("currentDirection")]
        public string CurrentDirectionString
        {
            get => CurrentDirection?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => CurrentDirection = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeCurrentDirectionString() => CurrentDirection.HasValue;

        /// <summary>
        /// WindLoss attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, double.MaxValue, ErrorMessage = "Wind loss must be greater than or equal to 0")]
        public decimal? WindLoss { get; set; }

        [XmlAttribute("windLoss")]
        public string WindLossString
        {
            get => WindLoss?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => WindLoss = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeWindLossString() => WindLoss.HasValue;

        /// <summary>
        /// WaveLoss attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, double.MaxValue, ErrorMessage = "Wave loss must be greater than or equal to 0")]
        public decimal? WaveLoss { get; set; }

        [XmlAttribute("waveLoss")]
        public string WaveLossString
        {
            get => WaveLoss?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => WaveLoss = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeWaveLossString() => WaveLoss.HasValue;

        /// <summary>
        /// TotalLoss attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, double.MaxValue, ErrorMessage = "Total loss must be greater than or equal to 0")]
        public decimal? TotalLoss { get; set; }

        [XmlAttribute("totalLoss")]
        public string TotalLossString
        {
            get => TotalLoss?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => TotalLoss = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeTotalLossString() => TotalLoss.HasValue;

        /// <summary>
        /// RPM attribute
        /// </summary>
        [XmlIgnore]
        [Range(0, uint.MaxValue, ErrorMessage = "RPM must be greater than or equal to 0")]
        public uint? RPM { get; set; }

        /// <summary>
        /// uint.Parse rejects a negative value with OverflowException while reading, before any
        /// validation runs, unlike the decimal attributes.
        /// </summary>
        [XmlAttribute("rpm")]
        public string RPMString
        {
            get => RPM?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => RPM = string.IsNullOrWhiteSpace(value) ? null : (uint?)uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeRPMString() => RPM.HasValue;

        /// <summary>
        /// Pitch attribute
        /// </summary>
        [XmlIgnore]
        [Range(0, 100, ErrorMessage = "Pitch must be between 0 and 100 percent")]
        public int? Pitch { get; set; }

        [XmlAttribute("pitch")]
        public string PitchString
        {
            get => Pitch?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // int.Parse accepts any integer here. The 0 to 100 bound applies only when the object
            // is validated.
            set => Pitch = string.IsNullOrWhiteSpace(value) ? null : (int?)int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializePitchString() => Pitch.HasValue;

        /// <summary>
        /// Fuel attribute
        /// </summary>
        [XmlIgnore]
        [Range(0.0, double.MaxValue, ErrorMessage = "Fuel consumption must be greater than or equal to 0")]
        public decimal? Fuel { get; set; }

        [XmlAttribute("fuel")]
        public string FuelString
        {
            get => Fuel?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => Fuel = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeFuelString() => Fuel.HasValue;

        /// <summary>
        /// RelativeFuelSave attribute
        /// </summary>
        [XmlIgnore]
        public decimal? RelativeFuelSave { get; set; }

        /// <summary>
        /// relFuelSave and absFuelSave carry no Range attribute, so negative savings also pass
        /// validation.
        /// </summary>
        [XmlAttribute("relFuelSave")]
        public string RelativeFuelSaveString
        {
            get => RelativeFuelSave?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => RelativeFuelSave = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeRelativeFuelSaveString() => RelativeFuelSave.HasValue;

        /// <summary>
        /// AbsoluteFuelSave attribute
        /// </summary>
        [XmlIgnore]
        public decimal? AbsoluteFuelSave { get; set; }

        [XmlAttribute("absFuelSave")]
        public string AbsoluteFuelSaveString
        {
            get => AbsoluteFuelSave?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            set => AbsoluteFuelSave = string.IsNullOrWhiteSpace(value) ? null : (decimal?)decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeAbsoluteFuelSaveString() => AbsoluteFuelSave.HasValue;

        /// <summary>
        /// Note attribute
        /// </summary>
        [XmlAttribute("Note")]
        public string Note { get; set; }

        /// <summary>
        /// Extensions element
        /// </summary>
        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        /// <summary>
        /// Explicit member for callers working through IScheduleElement. The setter casts, so null
        /// passes through, but an IExtensions of another type throws InvalidCastException.
        /// </summary>
        IExtensions IScheduleElement.Extensions
        {
            get => Extensions;
            set => Extensions = (Extensions)value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduleElement() { }

        /// <summary>
        /// Constructor with WaypointId
        /// </summary>
        public ScheduleElement(uint waypointId)
        {
            // WaypointId is a required attribute, so this constructor sets it up front.
            WaypointId = waypointId;
        }
    }

    /// <summary>
    /// Schedules element (v1.1)
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Schedules : ISchedules
    {
        /// <summary>
        /// Schedule elements
        /// </summary>
        [XmlElement("schedule")]
        public List<Schedule> ScheduleList { get; set; }

        /// <summary>
        /// Gives callers an ISchedule view of the list on get, without building a new list. A null
        /// list gives null.
        /// </summary>
        IEnumerable<ISchedule> ISchedules.ScheduleList
        {
            get => ScheduleList?.Cast<ISchedule>();
            // The setter builds a new List of the concrete type. ToList forces the Cast, so an
            // element that is not a Schedule throws InvalidCastException at once. Assigning null
            // clears the list.
            set => ScheduleList = value?.Cast<Schedule>().ToList();
        }

        /// <summary>
        /// Extensions element
        /// </summary>
        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        /// <summary>
        /// Follows the same cast rule as in ScheduleElement: a foreign IExtensions throws on set.
        /// </summary>
        IExtensions ISchedules.Extensions
        {
            get => Extensions;
            set => Extensions = (Extensions)value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Schedules()
        {
            // A new instance starts with an empty list rather than null, so schedules can be added
            // to it at once.
            ScheduleList = new List<Schedule>();
        }
    }
}
