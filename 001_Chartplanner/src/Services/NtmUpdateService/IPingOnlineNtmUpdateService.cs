/*
 * Reports whether the online NTM update service answers.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public interface IPingOnlineNtmUpdateService
    {
        bool IsOnline();
    }
}
