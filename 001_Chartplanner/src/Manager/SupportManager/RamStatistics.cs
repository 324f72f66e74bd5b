/*
 * Value struct holding installed RAM, unused RAM and the RAM used by Chartplanner, as returned by
 * IRamController.
 */
namespace Chartplanner.Manager.SupportManager
{
    public struct RamStatistics
    {
        public long InstalledRam;

        public long UnusedRam;

        public long UsedByChartplanner;
    }
}
