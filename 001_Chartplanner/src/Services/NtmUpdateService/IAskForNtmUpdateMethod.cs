/*
 * Asks which NTM update method to use, and false means no response was given.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public interface IAskForNtmUpdateMethod
    {
        bool TryAsk(out AskForNtmUpdateMethodResponse response);
    }
}
