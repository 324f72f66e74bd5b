/*
 * Holds per-ship defaults for route planning, such as speed, leg type, turn radius, cross-track
 * distances, safety contour, draughts and mast head, plus chart order preferences.
 * VesselSettingsManager keeps them in one file per ship id.
 */
using Chartplanner.Model;

namespace Chartplanner.Manager.Settings
{
    public class VesselSettings
    {
        public int DefaultSpeed { get; set; } = 12;
        public LegType DefaultLegType { get; set; } = LegType.GreatCircle;
        public decimal DefaultTurnRadius { get; set; } = 1.4M;
        public decimal DefaultPortsideXtd { get; set; } = 0.3M;
        public decimal DefaultStarboardXtd { get; set; } = 0.3M;
        public decimal DefaultSafetyContour { get; set; } = 30M;
        public decimal DefaultDraughtAft { get; set; } = 30M;
        public decimal DefaultDraughtForward { get; set; } = 30M;
        public decimal DefaultMastHead { get; set; } = 30M;
        public int EncOrderPeriod { get; set; } = 3;
        public bool ArcsOrderTypeIsRenewal { get; set; }
        public bool AdpOrderTypeIsRenewal { get; set; }
        public int UpdateCdYear { get; set; }
        public int UpdateCdWeek { get; set; }
        public string OrderReference { get; set; } = string.Empty;
    }
}
