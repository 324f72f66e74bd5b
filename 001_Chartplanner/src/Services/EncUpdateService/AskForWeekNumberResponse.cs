/*
 * Carries the week, year and delivery channel chosen in the week-number dialog back to the caller
 * of the asking service.
 */
using Chartplanner.Manager;

namespace Chartplanner.Services.EncUpdateService
{
    public class AskForWeekNumberResponse
    {
        public int WeekNumber { get; set; }
        public int YearNumber { get; set; }
        public CommunicationOption CommunicationOption { get; set; }
    }
}
