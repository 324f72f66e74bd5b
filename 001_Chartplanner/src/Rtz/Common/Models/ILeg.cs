/*
 * Per-leg settings of an RTZ route: cross-track limits, safety values, a speed range, draughts,
 * clearances and free-text notes, with every number nullable so absent values stay unset.
 */
namespace Chartplanner.Rtz.Common.Models
{
    public interface ILeg
    {
        /// <summary>
        /// The starboard and portside cross-track distances bound the leg on each side
        /// independently.
        /// </summary>
        decimal? StarboardXTD { get; set; }
        decimal? PortsideXTD { get; set; }
        decimal? SafetyContour { get; set; }
        decimal? SafetyDepth { get; set; }
        /// <summary>
        /// A null value means no geometry is set for this leg.
        /// </summary>
        GeometryType? GeometryType { get; set; }
        decimal? SpeedMin { get; set; }
        decimal? SpeedMax { get; set; }
        decimal? DraughtForward { get; set; }
        decimal? DraughtAft { get; set; }
        decimal? StaticUKC { get; set; }
        decimal? DynamicUKC { get; set; }
        decimal? Masthead { get; set; }
        string LegReport { get; set; }
        string LegInfo { get; set; }
        string LegNote1 { get; set; }
        string LegNote2 { get; set; }
        IExtensions Extensions { get; set; }
    }
}
