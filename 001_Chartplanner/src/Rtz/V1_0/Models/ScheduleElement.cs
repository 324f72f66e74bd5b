/*
 * Maps one RTZ 1.0 schedule entry for a waypoint to and from XML attributes. Each value sits in a
 * nullable typed property marked XmlIgnore. XmlSerializer reaches it through a paired string
 * property that formats on write and parses on read, so an empty or whitespace attribute becomes
 * null instead of failing. The matching ShouldSerialize method, which XmlSerializer finds by its
 * name pattern, leaves the attribute out whenever the typed value is null. Durations go through
 * ParseDuration and its PT reader, and decimal values use the invariant culture, so the decimal
 * separator does not depend on the machine.
 */
using Chartplanner.Rtz.Common.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_0.Models
{
    /// <summary>
    /// Puts this type in the RTZ 1.0 namespace for XmlSerializer, so its child elements, such as
    /// extensions, are read and written qualified with that namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
    public class ScheduleElement : IScheduleElement
    {
        /// <summary>
        /// Required is checked only by a DataAnnotations validator; when the attribute is missing,
        /// XmlSerializer leaves the value at its default of 0.
        /// </summary>
        [XmlAttribute("waypointId")]
        [Required]
        public uint WaypointId { get; set; }

        [XmlIgnore]
        public DateTime? ETD { get; set; }

        [XmlAttribute("etd")]
        public string? ETDString
        {
            // Writes the stored clock time unchanged, followed by a literal Z. Values set through
            // the string setter are already UTC, so a value assigned to ETD directly must also be
            // UTC for the output to mean UTC.
            get => ETD?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture); // ISO 8601 UTC format
            // Text without an offset is taken as UTC, and text with an offset is shifted to UTC,
            // so a +02:00 suffix moves the clock two hours back. Parsing uses the current culture,
            // and unreadable text throws FormatException.
            set => ETD = string.IsNullOrWhiteSpace(value) ? null : DateTime.Parse(value, null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// XmlSerializer calls this before writing etd, so a null ETD produces no attribute at all
        /// rather than an empty one; every ShouldSerialize method below works the same way for its
        /// own attribute.
        /// </summary>
        public bool ShouldSerializeETDString() => ETD.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan? ETDWindowBefore { get; set; }

        /// <summary>
        /// Written in the ISO 8601 form through XmlConvert, e.g. PT30M9S; ParseDuration also reads
        /// the TimeSpan.Parse form, e.g. 00:30:09.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("etdWindowBefore")]
        public string? ETDWindowBeforeString
        {
            // A negative span is written with a leading minus, e.g. -PT5M. On read, ParseDuration
            // sends that to XmlConvert.ToTimeSpan, because it does not start with PT.
            get => ETDWindowBefore is TimeSpan t ? XmlConvert.ToString(t) : null;
            // The whitespace check means an empty attribute gives a null window, not a zero one.
            set => ETDWindowBefore = string.IsNullOrWhiteSpace(value) ? null : ParseDuration(value);
        }

        public bool ShouldSerializeETDWindowBeforeString() => ETDWindowBefore.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan? ETDWindowAfter { get; set; }

        [System.Xml.Serialization.XmlAttribute("etdWindowAfter")]
        public string? ETDWindowAfterString
        {
            get => ETDWindowAfter is TimeSpan t ? XmlConvert.ToString(t) : null;
            set => ETDWindowAfter = string.IsNullOrWhiteSpace(value) ? null : ParseDuration(value);
        }

        public bool ShouldSerializeETDWindowAfterString() => ETDWindowAfter.HasValue;

        [XmlIgnore]
        public DateTime? ETA { get; set; }

        [XmlAttribute("eta")]
        public string? ETAString
        {
            get => ETA?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture); // ISO 8601 UTC format
            // Same UTC handling as the ETD setter: a missing offset counts as UTC, and an offset
            // is converted away.
            set => ETA = string.IsNullOrWhiteSpace(value) ? null : DateTime.Parse(value, null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public bool ShouldSerializeETAString() => ETA.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan? ETAWindowBefore { get; set; }

        [System.Xml.Serialization.XmlAttribute("etaWindowBefore")]
        public string? ETAWindowBeforeString
        {
            get => ETAWindowBefore is TimeSpan t ? XmlConvert.ToString(t) : null;
            set => ETAWindowBefore = string.IsNullOrWhiteSpace(value) ? null : ParseDuration(value);
        }

        public bool ShouldSerializeETAWindowBeforeString() => ETAWindowBefore.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan? ETAWindowAfter { get; set; }

        [System.Xml.Serialization.XmlAttribute("etaWindowAfter")]
        public string? ETAWindowAfterString
        {
            get => ETAWindowAfter is TimeSpan t ? XmlConvert.ToString(t) : null;
            set => ETAWindowAfter = string.IsNullOrWhiteSpace(value) ? null : ParseDuration(value);
        }

        public bool ShouldSerializeETAWindowAfterString() => ETAWindowAfter.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan? Stay { get; set; }

        /// <summary>
        /// Uses the same duration round trip as the window attributes: written as PT30M9S and read
        /// in either that form or the 00:30:09 form.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("stay")]
        public string? StayString
        {
            get => Stay is TimeSpan t ? XmlConvert.ToString(t) : null;
            set => Stay = string.IsNullOrWhiteSpace(value) ? null : ParseDuration(value);
        }

        /// <summary>
        /// Chooses the parser by prefix: text starting with PT goes to the ISO time reader, other
        /// text starting with P goes to XmlConvert.ToTimeSpan, and any other text goes to
        /// TimeSpan.Parse, which throws FormatException on text it can't read.
        /// </summary>
        private static TimeSpan ParseDuration(string duration)
        {
            // Reached with blank text only by a direct call, because each duration setter in this
            // class filters blanks first and stores null. The minus is trimmed only for the P
            // test, so -PT5M counts as ISO, but the PT test on the untrimmed text sends it to
            // XmlConvert, which keeps the sign.
            if (string.IsNullOrWhiteSpace(duration))
                return TimeSpan.Zero;

            // Handle ISO 8601 duration format (PT30M9S)
            if (!duration.TrimStart('-').StartsWith("P"))
            {
                // Fallback to simple parsing for legacy formats
                return TimeSpan.Parse(duration);
            }
            else
            {
                // Use ISO 8601 duration parser
                return duration.StartsWith("PT") ? ParseIso8601Duration(duration) : XmlConvert.ToTimeSpan(duration);
            }
        }

        /// <summary>
        /// Reads only hour, minute and second parts. Digits and dots collect until H, M or S
        /// assigns them, any other character is skipped, and digits with no designator after them
        /// are dropped. Example: PT1H30M9.5S gives hours 1, minutes 30 and seconds 9.5, and returns
        /// 01:30:09.
        /// </summary>
        private static TimeSpan ParseIso8601Duration(string iso8601Duration)
        {
            // Simple ISO 8601 duration parser for time periods only
            // Format: PT30M9S = 30 minutes + 9 seconds

            if (!iso8601Duration.StartsWith("PT"))
                throw new FormatException($"Invalid ISO 8601 duration format: {iso8601Duration}");

            // ParseDuration calls this only with text starting with PT, so the check above passes
            // on those calls and Substring(2) is always in range.
            var timeString = iso8601Duration.Substring(2); // Remove "PT"
            var hours = 0;
            var minutes = 0;
            // Seconds are a double so that a fraction such as 9.5 parses; hours and minutes are
            // ints, so PT1.5H makes int.Parse throw FormatException.
            var seconds = 0.0;

            // Holds the digits seen since the last designator; a designator clears it, so each
            // number belongs only to the letter that follows it.
            var currentNumber = "";

            for (int i = 0; i < timeString.Length; i++)
            {
                char c = timeString[i];

                if (char.IsDigit(c) || c == '.')
                {
                    currentNumber += c;
                }
                else if (c == 'H')
                {
                    // A designator with no digits before it keeps the earlier value. A repeated
                    // designator overwrites, so PT1H2H gives two hours.
                    if (!string.IsNullOrEmpty(currentNumber))
                    {
                        hours = int.Parse(currentNumber, CultureInfo.InvariantCulture);
                        currentNumber = "";
                    }
                }
                else if (c == 'M')
                {
                    if (!string.IsNullOrEmpty(currentNumber))
                    {
                        minutes = int.Parse(currentNumber, CultureInfo.InvariantCulture);
                        currentNumber = "";
                    }
                }
                else if (c == 'S')
                {
                    if (!string.IsNullOrEmpty(currentNumber))
                    {
                        seconds = double.Parse(currentNumber, CultureInfo.InvariantCulture);
                        currentNumber = "";
                    }
                }
            }

            // The TimeSpan constructor carries overflow between units, so PT90M gives 01:30:00;
            // the int cast drops any fraction of a second.
            return new TimeSpan(hours, minutes, (int)seconds);
        }

        public bool ShouldSerializeStayString() => Stay.HasValue;

        /// <summary>
        /// No setter checks these Range limits. A negative value parsed from XML is stored and is
        /// reported only when a DataAnnotations validator runs over the object.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Speed must be greater than or equal to 0")]
        public decimal? Speed { get; set; }

        [System.Xml.Serialization.XmlAttribute("speed")]
        public string? SpeedString
        {
            get => Speed?.ToString(CultureInfo.InvariantCulture);
            // With the invariant culture, 12.5 reads as twelve and a half on any machine, while a
            // comma is taken as a group separator, so 12,5 parses as 125; other unreadable text
            // throws FormatException.
            set => Speed = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeSpeedString() => Speed.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Speed window must be greater than or equal to 0")]
        public decimal? SpeedWindow { get; set; }

        [System.Xml.Serialization.XmlAttribute("speedWindow")]
        public string? SpeedWindowString
        {
            get => SpeedWindow?.ToString(CultureInfo.InvariantCulture);
            set => SpeedWindow = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeSpeedWindowString() => SpeedWindow.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Wind speed must be greater than or equal to 0")]
        public decimal? WindSpeed { get; set; }

        [System.Xml.Serialization.XmlAttribute("windSpeed")]
        public string? WindSpeedString
        {
            get => WindSpeed?.ToString(CultureInfo.InvariantCulture);
            set => WindSpeed = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeWindSpeedString() => WindSpeed.HasValue;

        /// <summary>
        /// The upper bound stops just below 360, so a validator rejects 360; the setter still
        /// stores 360, or a negative value, if the text holds one.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Range(0.0, 359.999999, ErrorMessage = "Wind direction must be between 0.0 and 360.0 degrees")]
        public decimal? WindDirection { get; set; }

        [System.Xml.Serialization.XmlAttribute("windDirection")]
        public string? WindDirectionString
        {
            get => WindDirection?.ToString(CultureInfo.InvariantCulture);
            set => WindDirection = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeWindDirectionString() => WindDirection.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Current speed must be greater than or equal to 0")]
        public decimal? CurrentSpeed { get; set; }

        [System.Xml.Serialization.XmlAttribute("currentSpeed")]
        public string? CurrentSpeedString
        {
            get => CurrentSpeed?.ToString(CultureInfo.InvariantCulture);
            set => CurrentSpeed = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeCurrentSpeedString() => CurrentSpeed.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        [Range(0.0, 359.999999, ErrorMessage = "Current direction must be between 0.0 and 360.0 degrees")]
        public decimal? CurrentDirection { get; set; }

        [System.Xml.Serialization.XmlAttribute("currentDirection")]
        public string? CurrentDirectionString
        {
            get => CurrentDirection?.ToString(CultureInfo.InvariantCulture);
            set => CurrentDirection = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeCurrentDirectionString() => CurrentDirection.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Wind loss must be greater than or equal to 0")]
        public decimal? WindLoss { get; set; }

        [System.Xml.Serialization.XmlAttribute("windLoss")]
        public string? WindLossString
        {
            get => WindLoss?.ToString(CultureInfo.InvariantCulture);
            set => WindLoss = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeWindLossString() => WindLoss.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Wave loss must be greater than or equal to 0")]
        public decimal? WaveLoss { get; set; }

        [System.Xml.Serialization.XmlAttribute("waveLoss")]
        public string? WaveLossString
        {
            get => WaveLoss?.ToString(CultureInfo.InvariantCulture);
            set => WaveLoss = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeWaveLossString() => WaveLoss.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Total loss must be greater than or equal to 0")]
        public decimal? TotalLoss { get; set; }

        [System.Xml.Serialization.XmlAttribute("totalLoss")]
        public string? TotalLossString
        {
            get => TotalLoss?.ToString(CultureInfo.InvariantCulture);
            set => TotalLoss = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeTotalLossString() => TotalLoss.HasValue;

        /// <summary>
        /// This range spans every value a uint can hold, so validation never rejects it; a negative
        /// number in the text already fails in uint.Parse with OverflowException.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Range(uint.MinValue, uint.MaxValue, ErrorMessage = "RPM must be greater than or equal to 0")]
        public uint? RPM { get; set; }

        [System.Xml.Serialization.XmlAttribute("rpm")]
        public string? RPMString
        {
            get => RPM?.ToString();
            set => RPM = string.IsNullOrWhiteSpace(value) ? null : uint.Parse(value);
        }

        public bool ShouldSerializeRPMString() => RPM.HasValue;

        /// <summary>
        /// The 0 to 100 limit is also enforced only by a validator; int.Parse accepts any int,
        /// including negatives.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Range(0, 100, ErrorMessage = "Pitch must be between 0 and 100 percent")]
        public int? Pitch { get; set; }

        [System.Xml.Serialization.XmlAttribute("pitch")]
        public string? PitchString
        {
            get => Pitch?.ToString();
            set => Pitch = string.IsNullOrWhiteSpace(value) ? null : int.Parse(value);
        }

        public bool ShouldSerializePitchString() => Pitch.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        [Range(0, double.MaxValue, ErrorMessage = "Fuel consumption must be greater than or equal to 0")]
        public decimal? Fuel { get; set; }

        [System.Xml.Serialization.XmlAttribute("fuel")]
        public string? FuelString
        {
            get => Fuel?.ToString(CultureInfo.InvariantCulture);
            set => Fuel = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeFuelString() => Fuel.HasValue;

        /// <summary>
        /// Carries no Range, so negative savings pass validation as well as parsing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public decimal? RelativeFuelSave { get; set; }

        [System.Xml.Serialization.XmlAttribute("relFuelSave")]
        public string? RelativeFuelSaveString
        {
            get => RelativeFuelSave?.ToString(CultureInfo.InvariantCulture);
            set => RelativeFuelSave = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeRelativeFuelSaveString() => RelativeFuelSave.HasValue;

        [System.Xml.Serialization.XmlIgnore]
        public decimal? AbsoluteFuelSave { get; set; }

        [System.Xml.Serialization.XmlAttribute("absFuelSave")]
        public string? AbsoluteFuelSaveString
        {
            get => AbsoluteFuelSave?.ToString(CultureInfo.InvariantCulture);
            set => AbsoluteFuelSave = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool ShouldSerializeAbsoluteFuelSaveString() => AbsoluteFuelSave.HasValue;

        /// <summary>
        /// Needs no ShouldSerialize method, because XmlSerializer leaves out an attribute whose
        /// string value is null.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Note")]
        public string? Note { get; set; }

        [XmlElement("extensions")]
        public Extensions? Extensions { get; set; }
        /// <summary>
        /// Lets callers holding IScheduleElement set extensions; the cast throws
        /// InvalidCastException for any IExtensions that is not an Extensions instance.
        /// </summary>
        IExtensions? IScheduleElement.Extensions { get => Extensions; set => Extensions = (Extensions?)value; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; it leaves WaypointId at 0
        /// until the attribute is read.
        /// </summary>
        public ScheduleElement() { }

        /// <summary>
        /// Sets only the waypoint link; every other value stays null, so its attribute is left out
        /// when written.
        /// </summary>
        public ScheduleElement(uint waypointId)
        {
            WaypointId = waypointId;
        }
    }
}
