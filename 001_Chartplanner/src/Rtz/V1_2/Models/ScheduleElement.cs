/*
 * Holds one schedule entry of an RTZ 1.2 route for XmlSerializer, tied to the waypoint it belongs
 * to. Each typed value (times, windows, speeds, weather, engine and fuel figures) is a nullable
 * property marked XmlIgnore. A paired string property carries that value as an XML attribute and
 * converts it in both directions using invariant or ISO forms. Before writing each paired
 * attribute, XmlSerializer calls the matching ShouldSerialize method, so an unset value produces
 * no attribute at all. On reading, the string setters parse into the typed properties: a blank
 * attribute becomes null, and a malformed one throws from the parse call.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;
using System.Globalization;

namespace Chartplanner.Rtz.V1_2.Models;

[XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
public class ScheduleElement : IScheduleElement
{
    /// <summary>
    /// Ties this entry to a waypoint by id. Required is checked only by a DataAnnotations
    /// validator, and because a uint defaults to 0, the attribute is written even if it was never
    /// set.
    /// </summary>
    [XmlAttribute("waypointId")]
    [Required]
    public uint WaypointId { get; set; }

    [XmlIgnore]
    public DateTime? ETD { get; set; }

    [XmlAttribute("etd")]
    public string? ETDString
    {
        // The format string appends Z as literal text and does no conversion of its own. Values
        // that came through the setter are already UTC, so a time read in with a +02:00 offset is
        // written back two hours earlier with a Z.
        get => ETD?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        // AssumeUniversal treats a string without an offset as UTC, and AdjustToUniversal converts
        // one that has an offset, so the parsed value has Kind Utc. The null provider means the
        // current culture's date rules apply, and an unparsable string throws FormatException.
        set => ETD = string.IsNullOrWhiteSpace(value) 
            ? null 
            : DateTime.Parse(value, null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }

    /// <summary>
    /// XmlSerializer looks for a method named ShouldSerialize plus the property name and skips the
    /// etd attribute when it returns false. The same pattern repeats for every paired attribute
    /// below.
    /// </summary>
    public bool ShouldSerializeETDString() => ETD.HasValue;

    [XmlIgnore]
    public TimeSpan? ETDWindowBefore { get; set; }

    [XmlAttribute("etdWindowBefore")]
    public string? ETDWindowBeforeString
    {
        // XmlConvert writes the ISO 8601 form such as "PT1H30M"; ParseDuration reads it and the
        // "01:30:00" form back, so round trips within this class hold.
        get => ETDWindowBefore is TimeSpan t ? XmlConvert.ToString(t) : null;
        set => ETDWindowBefore = string.IsNullOrWhiteSpace(value) ? null : ParseDuration(value);
    }

    public bool ShouldSerializeETDWindowBeforeString() => ETDWindowBefore.HasValue;

    [XmlIgnore]
    public TimeSpan? ETDWindowAfter { get; set; }

    [XmlAttribute("etdWindowAfter")]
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
        // Uses the same formatting, UTC adjustment and culture rules as ETDString.
        get => ETA?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        set => ETA = string.IsNullOrWhiteSpace(value) 
            ? null 
            : DateTime.Parse(value, null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }

    public bool ShouldSerializeETAString() => ETA.HasValue;

    [XmlIgnore]
    public TimeSpan? ETAWindowBefore { get; set; }

    [XmlAttribute("etaWindowBefore")]
    public string? ETAWindowBeforeString
    {
        get => ETAWindowBefore is TimeSpan t ? XmlConvert.ToString(t) : null;
        set => ETAWindowBefore = string.IsNullOrWhiteSpace(value) ? null : ParseDuration(value);
    }

    public bool ShouldSerializeETAWindowBeforeString() => ETAWindowBefore.HasValue;

    [XmlIgnore]
    public TimeSpan? ETAWindowAfter { get; set; }

    [XmlAttribute("etaWindowAfter")]
    public string? ETAWindowAfterString
    {
        get => ETAWindowAfter is TimeSpan t ? XmlConvert.ToString(t) : null;
        set => ETAWindowAfter = string.IsNullOrWhiteSpace(value) ? null : ParseDuration(value);
    }

    public bool ShouldSerializeETAWindowAfterString() => ETAWindowAfter.HasValue;

    [XmlIgnore]
    public TimeSpan? Stay { get; set; }

    [XmlAttribute("stay")]
    public string? StayString
    {
        // Stay uses the same ISO duration writing and ParseDuration reading as the window
        // properties.
        get => Stay is TimeSpan t ? XmlConvert.ToString(t) : null;
        set => Stay = string.IsNullOrWhiteSpace(value) ? null : ParseDuration(value);
    }

    /// <summary>
    /// Accepts an ISO 8601 duration such as "PT1H30M" or "P1DT2H", or the TimeSpan.Parse form such
    /// as "01:30:00". Whitespace alone gives zero, though the setters already map it to null before
    /// calling.
    /// </summary>
    private static TimeSpan ParseDuration(string duration)
    {
        if (string.IsNullOrWhiteSpace(duration)) return TimeSpan.Zero;
        
        // Handle ISO 8601 duration format (PT1H30M)
        if (duration.StartsWith("PT"))
        {
            // Only time-only durations take this route. A leading sign or a date part skips it, so
            // "-PT1H" and "P1DT2H" both go to XmlConvert below.
            return ParseIso8601Duration(duration);
        }

        // ISO 8601 durations with a date part or a sign (P1DT2H, -PT1H)
        if (duration.TrimStart('-').StartsWith("P"))
        {
            // XmlConvert accepts the full xs:duration syntax, including days and a negative sign,
            // and throws FormatException on other text that starts with P.
            return XmlConvert.ToTimeSpan(duration);
        }
        
        // Fallback to standard TimeSpan parsing
        return TimeSpan.Parse(duration);
    }

    /// <summary>
    /// Reads a time-only duration by collecting digits and points into a buffer and assigning the
    /// buffer to hours, minutes or seconds when it meets H, M or S. Unknown characters are skipped
    /// without clearing the buffer. A number with no designator after it is dropped, and a repeated
    /// designator overwrites the earlier value.
    /// </summary>
    private static TimeSpan ParseIso8601Duration(string iso8601Duration)
    {
        // Handle ISO 8601 duration format like PT1H30M (1 hour 30 minutes)
        if (!iso8601Duration.StartsWith("PT"))
        {
            // ParseDuration checks the prefix before calling, so this is reached only by a direct
            // call with other text.
            throw new FormatException($"Invalid ISO 8601 duration format: {iso8601Duration}");
        }

        var duration = iso8601Duration.Substring(2); // Remove "PT"
        
        int hours = 0, minutes = 0, seconds = 0;
        string numberBuffer = "";
        
        for (int i = 0; i < duration.Length; i++)
        {
            char c = duration[i];
            
            if (char.IsDigit(c) || c == '.')
            {
                numberBuffer += c;
            }
            else if (c == 'H')
            {
                if (!string.IsNullOrEmpty(numberBuffer))
                {
                    // int.Parse rejects a fractional value here, so "PT1.5H" throws
                    // FormatException, and a number beyond int range throws OverflowException.
                    // Minutes follow the same rule.
                    hours = int.Parse(numberBuffer, System.Globalization.CultureInfo.InvariantCulture);
                    numberBuffer = "";
                }
            }
            else if (c == 'M')
            {
                if (!string.IsNullOrEmpty(numberBuffer))
                {
                    minutes = int.Parse(numberBuffer, System.Globalization.CultureInfo.InvariantCulture);
                    numberBuffer = "";
                }
            }
            else if (c == 'S')
            {
                if (!string.IsNullOrEmpty(numberBuffer))
                {
                    // Seconds may carry a fraction, which the int cast truncates, so "PT1M30.75S"
                    // gives 00:01:30.
                    seconds = (int)double.Parse(numberBuffer, System.Globalization.CultureInfo.InvariantCulture);
                    numberBuffer = "";
                }
            }
        }
        
        // The constructor carries overflowing fields upward, so "PT90M" gives 01:30:00. Tracing
        // "PT1H30M" through the loop sets hours to 1 and minutes to 30, which gives the same
        // result.
        return new TimeSpan(hours, minutes, seconds);
    }

    public bool ShouldSerializeStayString() => Stay.HasValue;

    /// <summary>
    /// Range attributes like this one are enforced only when a DataAnnotations validator runs.
    /// Neither the setters nor XmlSerializer check them, so a negative attribute value loads as it
    /// is.
    /// </summary>
    [XmlIgnore]
    [Range(0.0, double.MaxValue, ErrorMessage = "Speed must be greater than or equal to 0")]
    public decimal? Speed { get; set; }

    [XmlAttribute("speed")]
    public string? SpeedString
    {
        get => Speed?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // Invariant culture fixes the decimal point, so "12.5" reads as 12.5 whatever the
        // machine's locale. The getter writes the value back the same way, and every decimal pair
        // below follows this rule.
        set => Speed = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeSpeedString() => Speed.HasValue;

    [XmlIgnore]
    [Range(0.0, double.MaxValue, ErrorMessage = "Speed window must be greater than or equal to 0")]
    public decimal? SpeedWindow { get; set; }

    [XmlAttribute("speedWindow")]
    public string? SpeedWindowString
    {
        get => SpeedWindow?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => SpeedWindow = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeSpeedWindowString() => SpeedWindow.HasValue;

    [XmlIgnore]
    [Range(0.0, double.MaxValue, ErrorMessage = "Wind speed must be greater than or equal to 0")]
    public decimal? WindSpeed { get; set; }

    [XmlAttribute("windSpeed")]
    public string? WindSpeedString
    {
        get => WindSpeed?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => WindSpeed = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeWindSpeedString() => WindSpeed.HasValue;

    /// <summary>
    /// The upper bound 359.999999 leaves out 360 itself, so a full-circle direction passes
    /// validation only as 0. Current direction below uses the same bound.
    /// </summary>
    [XmlIgnore]
    [Range(0.0, 359.999999, ErrorMessage = "Wind direction must be between 0.0 and 360.0 degrees")]
    public decimal? WindDirection { get; set; }

    [XmlAttribute("windDirection")]
    public string? WindDirectionString
    {
        get => WindDirection?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => WindDirection = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeWindDirectionString() => WindDirection.HasValue;

    [XmlIgnore]
    [Range(0.0, double.MaxValue, ErrorMessage = "Current speed must be greater than or equal to 0")]
    public decimal? CurrentSpeed { get; set; }

    [XmlAttribute("currentSpeed")]
    public string? CurrentSpeedString
    {
        get => CurrentSpeed?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => CurrentSpeed = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeCurrentSpeedString() => CurrentSpeed.HasValue;

    [XmlIgnore]
    [Range(0.0, 359.999999, ErrorMessage = "Current direction must be between 0.0 and 360.0 degrees")]
    public decimal? CurrentDirection { get; set; }

    [XmlAttribute("currentDirection")]
    public string? CurrentDirectionString
    {
        get => CurrentDirection?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => CurrentDirection = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeCurrentDirectionString() => CurrentDirection.HasValue;

    [XmlIgnore]
    [Range(0.0, double.MaxValue, ErrorMessage = "Wind loss must be greater than or equal to 0")]
    public decimal? WindLoss { get; set; }

    [XmlAttribute("windLoss")]
    public string? WindLossString
    {
        get => WindLoss?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => WindLoss = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeWindLossString() => WindLoss.HasValue;

    [XmlIgnore]
    [Range(0.0, double.MaxValue, ErrorMessage = "Wave loss must be greater than or equal to 0")]
    public decimal? WaveLoss { get; set; }

    [XmlAttribute("waveLoss")]
    public string? WaveLossString
    {
        get => WaveLoss?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => WaveLoss = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeWaveLossString() => WaveLoss.HasValue;

    [XmlIgnore]
    [Range(0.0, double.MaxValue, ErrorMessage = "Total loss must be greater than or equal to 0")]
    public decimal? TotalLoss { get; set; }

    [XmlAttribute("totalLoss")]
    public string? TotalLossString
    {
        get => TotalLoss?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => TotalLoss = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeTotalLossString() => TotalLoss.HasValue;

    [XmlIgnore]
    [Range(0, uint.MaxValue, ErrorMessage = "RPM must be greater than or equal to 0")]
    public uint? RPM { get; set; }

    [XmlAttribute("rpm")]
    public string? RPMString
    {
        get => RPM?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // uint.Parse throws OverflowException on a negative number, so the Range attribute above
        // never sees one.
        set => RPM = string.IsNullOrWhiteSpace(value) ? null : uint.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeRPMString() => RPM.HasValue;

    /// <summary>
    /// Unlike RPM, this is a signed int, so a negative pitch parses and only a validator's 0 to 100
    /// range rejects it.
    /// </summary>
    [XmlIgnore]
    [Range(0, 100, ErrorMessage = "Pitch must be between 0 and 100 percent")]
    public int? Pitch { get; set; }

    [XmlAttribute("pitch")]
    public string? PitchString
    {
        get => Pitch?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => Pitch = string.IsNullOrWhiteSpace(value) ? null : int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializePitchString() => Pitch.HasValue;

    [XmlIgnore]
    [Range(0.0, double.MaxValue, ErrorMessage = "Fuel consumption must be greater than or equal to 0")]
    public decimal? Fuel { get; set; }

    [XmlAttribute("fuel")]
    public string? FuelString
    {
        get => Fuel?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => Fuel = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeFuelString() => Fuel.HasValue;

    /// <summary>
    /// Neither fuel saving carries a Range, so negative relative and absolute savings also pass
    /// validation.
    /// </summary>
    [XmlIgnore]
    public decimal? RelativeFuelSave { get; set; }

    [XmlAttribute("relFuelSave")]
    public string? RelativeFuelSaveString
    {
        get => RelativeFuelSave?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => RelativeFuelSave = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeRelativeFuelSaveString() => RelativeFuelSave.HasValue;

    [XmlIgnore]
    public decimal? AbsoluteFuelSave { get; set; }

    [XmlAttribute("absFuelSave")]
    public string? AbsoluteFuelSaveString
    {
        get => AbsoluteFuelSave?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        set => AbsoluteFuelSave = string.IsNullOrWhiteSpace(value) ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public bool ShouldSerializeAbsoluteFuelSaveString() => AbsoluteFuelSave.HasValue;

    /// <summary>
    /// A plain string attribute named "Note" with a capital N, unlike the camelCase names above. It
    /// has no ShouldSerialize method, because XmlSerializer leaves a null string attribute out
    /// anyway.
    /// </summary>
    [XmlAttribute("Note")]
    public string? Note { get; set; }

    [XmlElement("extensions")]
    public Extensions? Extensions { get; set; }

    // Explicit interface implementation for IExtensions
    IExtensions? IScheduleElement.Extensions 
    { 
        get => Extensions; 
        // The cast requires this namespace's Extensions class. Another IExtensions implementation
        // throws InvalidCastException, while null passes through.
        set => Extensions = (Extensions?)value; 
    }

    /// <summary>
    /// XmlSerializer needs this parameterless constructor to create instances while reading.
    /// </summary>
    public ScheduleElement()
    {
    }

    public ScheduleElement(uint waypointId)
    {
        WaypointId = waypointId;
    }
}
