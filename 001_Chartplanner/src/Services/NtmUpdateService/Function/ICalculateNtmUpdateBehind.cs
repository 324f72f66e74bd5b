/*
 * Counts how many weeks a year-week value lags behind a given date.
 */
namespace Chartplanner.Services.NtmUpdateService.Function
{
    public interface ICalculateNtmUpdateBehind
    {
        int NumberOfWeeksBehind(int yearWeek, System.DateTime dateTime);
    }
}
