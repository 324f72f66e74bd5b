/*
 * Asks how to synchronize NTM data, and false means no response was given.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public interface IAskForNtmSynchronizeMethod
    {
        bool TryAsk(out AskForNtmSynchronizeMethodResponse response);
    }
}
