/*
 * Timing and conditions at one waypoint of a schedule: departure and arrival times with tolerance
 * windows, stay, speed, wind and current, speed losses, engine and fuel figures, and a note.
 */
using System;

namespace Chartplanner.Rtz.Common.Models
{
    public interface IScheduleElement
    {
        /// <summary>
        /// Ties this element to the waypoint whose Id matches.
        /// </summary>
        uint WaypointId { get; set; }
        DateTime? ETD { get; set; }
        /// <summary>
        /// The before and after windows widen ETD into a range, and null means no window is given.
        /// </summary>
        TimeSpan? ETDWindowBefore { get; set; }
        TimeSpan? ETDWindowAfter { get; set; }
        DateTime? ETA { get; set; }
        TimeSpan? ETAWindowBefore { get; set; }
        TimeSpan? ETAWindowAfter { get; set; }
        TimeSpan? Stay { get; set; }
        decimal? Speed { get; set; }
        decimal? SpeedWindow { get; set; }
        decimal? WindSpeed { get; set; }
        decimal? WindDirection { get; set; }
        decimal? CurrentSpeed { get; set; }
        decimal? CurrentDirection { get; set; }
        decimal? WindLoss { get; set; }
        decimal? WaveLoss { get; set; }
        decimal? TotalLoss { get; set; }
        uint? RPM { get; set; }
        int? Pitch { get; set; }
        decimal? Fuel { get; set; }
        decimal? RelativeFuelSave { get; set; }
        decimal? AbsoluteFuelSave { get; set; }
        string Note { get; set; }
        IExtensions Extensions { get; set; }
    }
}
