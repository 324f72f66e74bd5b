/*
 * Asks for an NTM week number, and false means no response was given.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public interface IAskForWeekNumber
    {
        bool TryAsk(out AskForNtmWeekNumberResponse response);
    }
}
