/*
 * Groups the RAM and operating system diagnostics controllers behind two read-only properties.
 */
namespace Chartplanner.Manager.SupportManager
{
    public interface ISystemDiagnosticsController
    {
        IRamController RamController { get; }

        IOSController OSController { get; }
    }
}
