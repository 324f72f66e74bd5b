/*
 * Holds the week, year and communication option chosen in the week-number dialog.
 */
using Chartplanner.Manager;

namespace Chartplanner.Services.NtmUpdateService
{
    public class AskForNtmWeekNumberResponse
    {
        public int WeekNumber { get; set; }
        public int YearNumber { get; set; }
        public CommunicationOption CommunicationOption { get; set; }
    }
}
