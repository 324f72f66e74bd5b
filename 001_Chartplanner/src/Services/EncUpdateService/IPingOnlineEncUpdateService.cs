/*
 * Reports whether the online ENC update service can be reached.
 */
namespace Chartplanner.Services.EncUpdateService
{
    public interface IPingOnlineEncUpdateService
    {
        bool IsOnline();
    }
}
