/*
 * Contract that returns installed RAM, unused RAM and the RAM used by Chartplanner, each as a
 * long.
 */
namespace Chartplanner.Manager.SupportManager.Controller.OS.Functions
{
    public interface IRamFunctions
    {
        long GetInstalledRamMemory();

        long GetUnusedRamMemory();

        long GetChartplannerRamMemoryUsage();
    }
}
