/*
 * Obtains an ADP startup key and returns it as a string.
 */
namespace Chartplanner.Services.PermitsService
{
    public interface IGetAdpStartupKey
    {
        string Get();
    }
}
