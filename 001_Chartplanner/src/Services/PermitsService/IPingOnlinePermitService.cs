/*
 * Reports whether the permit service can be reached.
 */
namespace Chartplanner.Services.PermitsService
{
    public interface IPingOnlinePermitService
    {
        bool IsOnline();
    }
}
