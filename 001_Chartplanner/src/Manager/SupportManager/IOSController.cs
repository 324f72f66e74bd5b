/*
 * Contract that returns an OperatinSystemInformation struct describing the host.
 */
namespace Chartplanner.Manager.SupportManager
{
    public interface IOSController
    {
        OperatinSystemInformation GetOperatingSystemInformation();
    }
}
