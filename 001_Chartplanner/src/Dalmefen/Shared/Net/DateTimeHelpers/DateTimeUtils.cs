/*
 * Extension helpers for calendar arithmetic on DateTime: quarter, month and Monday-based week
 * boundaries, end-of-day values, the n-th given weekday of a month, month checks against the local
 * clock, short English month names and a Kind-dependent conversion. Most methods stand alone.
 * IsWithinCurrentMonth and IsWithinPreviousMonth build on IsWithinSameMonthAs, LastDayOfWeek
 * builds on FirstDayOfWeek, and Get_DayOfWeek_OfMonth builds on GetFirst_DayOfWeek_OfMonth.
 */
using System;

namespace Dalmefen.Shared.Net.DateTimeHelpers
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// Compares only the calendar year and month; time of day and Kind are ignored.
        /// </summary>
        public static bool IsWithinSameMonthAs(this DateTime date, DateTime otherDate)
        {
            return date.Year == otherDate.Year && date.Month == otherDate.Month;
        }

        public static DateTime FirstDayOfQuarter(this DateTime value)
        {
            switch (value.Month)
            {
                case 1:
                case 2:
                case 3:
                    return new DateTime(value.Year, 1, 1);
                case 4:
                case 5:
                case 6:
                    return new DateTime(value.Year, 4, 1);
                case 7:
                case 8:
                case 9:
                    return new DateTime(value.Year, 7, 1);
                case 10:
                case 11:
                case 12:
                    return new DateTime(value.Year, 10, 1);
            }
            throw new Exception("Invalid use of FirstDayOfQuarter");
        }

        public static DateTime LastDayOfQuarter(this DateTime value)
        {
            switch (value.Month)
            {
                case 1:
                case 2:
                case 3:
                    // Quarter ends are returned at 23:59:59 with no fractional seconds, while
                    // FirstDayOfQuarter returns midnight.
                    return new DateTime(value.Year, 3, 31, 23, 59, 59);
                case 4:
                case 5:
                case 6:
                    return new DateTime(value.Year, 6, 30, 23, 59, 59);
                case 7:
                case 8:
                case 9:
                    return new DateTime(value.Year, 9, 30, 23, 59, 59);
                case 10:
                case 11:
                case 12:
                    return new DateTime(value.Year, 12, 31, 23, 59, 59);
            }
            throw new Exception("Invalid use of LastDayOfQuarter");
        }

        public static bool IsWithinCurrentMonth(this DateTime value)
        {
            return IsWithinSameMonthAs(value, DateTime.Now);
        }
        public static bool IsWithinPreviousMonth(this DateTime value)
        {
            // AddMonths(-1) wraps across years, so in January this checks December of the previous
            // year.
            return IsWithinSameMonthAs(value, DateTime.Now.AddMonths(-1));
        }

        /// <summary>
        /// returns the date but with a end of day time
        /// </summary>
        public static DateTime ToEndOfDay(this DateTime value)
        {
            // Midnight of the next day minus one second gives 23:59:59 of the same date, with zero
            // milliseconds.
            DateTime day = value.Date;
            day = day.AddDays(1);
            return day.AddSeconds(-1);
        }

        /// <summary>
        /// See http://stackoverflow.com/questions/38039/how-can-i-get-the-datetime-for-the-start-of-the-week
        /// </summary>
        public static DateTime FirstDayOfWeek(this DateTime date)
        {
            // Maps Monday to 0 days back and Sunday to 6 days back (0 - 1 + 7 = 6), so weeks start
            // on Monday. The time of day is kept.
            return date.AddDays(-(((int)date.DayOfWeek - 1 + 7) % 7));
        }

        /// <summary>
        ///     Get the first day of the month of the given date
        /// </summary>
        public static DateTime FirstDayOfMonth(this DateTime date)
        {
            // Goes back Day - 1 days and drops the time, so the 17th at 14:00 becomes the 1st at
            // midnight.
            return date.AddDays(-(date.Day - 1)).Date;
        }

        /// <summary>
        /// Returns the last second of the week (starting on Monday) of the given date
        /// </summary>
        public static DateTime LastDayOfWeek(this DateTime date)
        {
            // FirstDayOfWeek keeps the time of day, so a midnight input gives Sunday 23:59:59. Any
            // other input gives its own time of day, one second short of seven days after the
            // week's Monday.
            DateTime firstDayOfWeek = date.FirstDayOfWeek();
            firstDayOfWeek = firstDayOfWeek.AddDays(7);
            return firstDayOfWeek.AddSeconds(-1);
        }

        public static bool IsLastDayOfMonth(this DateTime dateTime)
        {
            int lastDayOfMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
            return dateTime.Day == lastDayOfMonth;
        }

        public static DateTime GetLastDayOfMonth(this DateTime date)
        {
            int lastDayOfMonth = DateTime.DaysInMonth(date.Year, date.Month);
            // Returns midnight of the last day, not its last second.
            return new DateTime(date.Year, date.Month, lastDayOfMonth);
        }

        /// <summary>
        ///     get the first weekday {weekday} of the month
        /// </summary>
        public static DateTime GetFirst_DayOfWeek_OfMonth(this DateTime month, DayOfWeek dayOfWeek)
        {
            var dateTime = new DateTime(month.Year, month.Month, 1);
            // get the week day difference relative to the first day of the month
            var deltaDays = (int) dayOfWeek - (int) dateTime.DayOfWeek;
            // A negative difference means the wanted weekday comes earlier in the week than the
            // 1st, so a week is added. For example, if the 1st is a Thursday (4) and Monday (1) is
            // wanted, -3 + 7 gives 4, which lands on the 5th.
            if (deltaDays < 0)
            {
                deltaDays += 7;
            }
            dateTime = dateTime.AddDays(deltaDays);
            return dateTime;
        }

        /// <summary>
        ///     get the n-th weekday {weekday} of the month
        /// </summary>
        /// <param name="month"></param>
        /// <param name="dayOfWeek"></param>
        /// <param name="numberOfApperance"> val between [1,5]</param>
        public static DateTime Get_DayOfWeek_OfMonth(this DateTime month, DayOfWeek dayOfWeek, int numberOfApperance)
        {
            if (numberOfApperance < 1 || numberOfApperance > 5)
            {
                throw new ArgumentException("the value of numberOfApperance is incorrect");
            }
            DateTime dateTime = GetFirst_DayOfWeek_OfMonth(month, dayOfWeek);
            // Steps forward one week for each further appearance and stops early once the date
            // leaves the month. A fifth appearance that does not exist ends up in the next month
            // and throws below.
            for (int i = 1; i != numberOfApperance && month.Month == dateTime.Month; dateTime = dateTime.AddDays(7), i++)
            {
            }
            if (dateTime.Month == month.Month)
            {
                return dateTime;
            }
            throw new Exception("Cannot determine the new value for the WeekDayOfMonth");
        }

        public static int GetIndex_DayOfWeek_OfMonth(this DateTime date)
        {
            // Rounds Day / 7 up, so days 1-7 give 1, days 8-14 give 2 and days 29-31 give 5.
            int remaining = date.Day%7 > 0 ? 1 : 0;
            return (date.Day/7) + remaining;
        }

        /// <summary>
        /// Check the date including the kind of DateTime
        /// </summary>
        public static bool IsExactMatch(this DateTime date, DateTime compareTo)
        {
            // DateTime.Equals compares ticks only, so the Kind check is needed to tell equal Local
            // and Utc values apart.
            return date.Equals(compareTo) && date.Kind == compareTo.Kind;
        }

        public static string EnglishMonthNameShort(this DateTime date)
        {
            // Names are fixed English abbreviations and do not depend on the current culture.
            switch (date.Month)
            {
                case 1:
                    return "Jan";
                case 2:
                    return "Feb";
                case 3:
                    return "Mar";
                case 4:
                    return "Apr";
                case 5:
                    return "May";
                case 6:
                    return "Jun";
                case 7:
                    return "Jul";
                case 8:
                    return "Aug";
                case 9:
                    return "Sep";
                case 10:
                    return "Oct";
                case 11:
                    return "Nov";
                case 12:
                    return "Dec";
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// TimeZoneInfo.ConvertTimeBySystemTimeZoneId throws an exception for a format with specific timezonewhen running with mono
        /// So this is a replacement function for ConvertTimeBySystemTimeZoneId
        /// </summary>
        public static DateTime ConvertToUnspecified(this DateTime originalDateTime)
        {
            switch (originalDateTime.Kind)
            {
                case DateTimeKind.Local:
                    {
                        // Local values are converted to that zone's wall-clock time.
                        // FindSystemTimeZoneById throws if the system does not know the zone id.
                        TimeZoneInfo destinationTimeZone = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");
                        return TimeZoneInfo.ConvertTime(originalDateTime, destinationTimeZone);
                    }
                case DateTimeKind.Utc:
                    {
                        // Utc values keep their clock reading with no zone shift. Only Kind
                        // changes to Unspecified, and milliseconds are dropped.
                        return new DateTime(originalDateTime.Year, originalDateTime.Month,
                            originalDateTime.Day, originalDateTime.Hour, originalDateTime.Minute,
                            originalDateTime.Second);
                    }
                // Unspecified values are already in the wanted form and pass through unchanged.
                default:
                    return originalDateTime;
            }
        }
    }
}
