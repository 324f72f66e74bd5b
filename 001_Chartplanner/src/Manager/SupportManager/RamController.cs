/*
 * Gathers three memory figures (this application's own usage, installed RAM and unused RAM) into a
 * RamStatistics object. It uses the functions from a new SystemDiagnosticsController on each call.
 */
using Chartplanner.Manager.SupportManager.Controller.OS.Functions;

namespace Chartplanner.Manager.SupportManager
{
    public class RamController : IRamController
    {
        public RamStatistics GetRamStatistics()
        {
            IRamFunctions functions = new SystemDiagnosticsController().Functions.RamFunctions;

            return new RamStatistics()
            {
                UsedByChartplanner = functions.GetChartplannerRamMemoryUsage(),
                InstalledRam = functions.GetInstalledRamMemory(),
                UnusedRam = functions.GetUnusedRamMemory()
            };
        }
    }
}
