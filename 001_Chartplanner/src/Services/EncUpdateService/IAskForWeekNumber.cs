/*
 * Asks for a week number given the count of selected publications, and false means no response.
 */
namespace Chartplanner.Services.EncUpdateService
{
    public interface IAskForWeekNumber
    {
        bool TryAsk(out AskForWeekNumberResponse response, int numberOfPublicationsSelected);
    }
}
