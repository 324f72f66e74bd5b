/*
 * Counts how many weeks a Notice to Mariners year-week number lies behind a given date. The number
 * is turned into text for YearWeek's string constructor, and the YearWeek of dateTime minus it
 * gives the result.
 */
using System;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Services.NtmUpdateService.Function
{
    public class CalculateNtmUpdateBehind : ICalculateNtmUpdateBehind
    {
        public int NumberOfWeeksBehind(int yearWeek, DateTime dateTime)
        {
            var noticeToMarinerYearWeek = new YearWeek(yearWeek.ToString());
            return new YearWeek(dateTime) - noticeToMarinerYearWeek;
        }
    }
}
