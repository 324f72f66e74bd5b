/*
 * Contract that returns a SystemInformation object of the update service reference type.
 */
using Chartplanner.ChartplannerUpdateService;

namespace Chartplanner.Manager.SystemInformationHelpers
{
    public interface IGetSystemInformation
    {
        SystemInformation Get();
    }
}
