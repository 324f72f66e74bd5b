/*
 * Contract with a single Get call that returns the address as a string.
 */
namespace Chartplanner.Manager.SystemInformationHelpers
{
    public interface IGetMacAdress
    {
        string Get();
    }
}
