using System;
using System.Globalization;

namespace Dalmefen.Shared.Net.DateTimeHelpers
{
    /// <summary>
    ///     YearWeek is a class which represents a week.
    ///     If you have a datetime and you want to know in which week the datetime is,
    ///     using YearWeek class you can create the desired object easily.
    ///     See also https://en.wikipedia.org/wiki/ISO_week_date.
    /// </summary>
    public class YearWeek : IComparable, IComparable<YearWeek>, IEquatable<YearWeek>
    {
        /// <summary>
        ///     Return the week number of a datetime using ISO 8601.
        ///     This is identical to the way that Outlook identifies a Week of the Year.
        /// </summary>
        private static int GetWeekNumberIso8601(DateTime time)
        {
            // Monday to Wednesday move to Thursday to Saturday of the same ISO week, because
            // GetWeekOfYear can disagree with ISO 8601 on them. For example, Monday 31 Dec 2007
            // gives 53, while 3 Jan 2008 gives ISO week 1.
            DayOfWeek day =
                CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                time = time.AddDays(3);
            }
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time,
                CalendarWeekRule.FirstFourDayWeek,
                DayOfWeek.Monday
            );
        }

        /// <summary>
        ///     return the max week number of a given year
        /// </summary>
        public static int GetMaxWeekNumberOfYear(int year)
        {
            // Up to three days at the end of December can belong to week 1 of the next year.
            // Stepping back past them yields 52 or 53.
            var date01 = new DateTime(year, 12, 31);
            int week = GetWeekNumberIso8601(date01);
            while (week == 1)
            {
                date01 = date01.AddDays(-1);
                week = GetWeekNumberIso8601(date01);
            }
            return week;
        }

        /// <summary>
        /// Week and Year together form an ISO week-year pair. Year can differ from the calendar
        /// year of the dates in that week.
        /// </summary>
        public readonly int Week;

        public readonly int Year;

        public YearWeek(DateTime dateTime)
        {
            Week = GetWeekNumberIso8601(dateTime);
            // For example, Friday 1 Jan 2021 is ISO week 53 and so belongs to 2020, while a
            // late-December date in week 1 belongs to the next year.
            Year =
                (dateTime.Month == 1 && Week >= 52
                     ? dateTime.Year - 1
                     : (Week == 1 && dateTime.Month == 12
                          ? dateTime.Year + 1
                          : dateTime.Year));
            FirstDayOfWeek = CalculateFirstDayOfWeek(Year, Week);
        }

        /// <summary>
        /// Any failure, including a week outside 1 to the year's maximum, is rethrown as
        /// ArgumentOutOfRangeException.
        /// </summary>
        public YearWeek(int year, int week)
        {
            try
            {
                Year = year;
                Week = week;
                FirstDayOfWeek = CalculateFirstDayOfWeek(year, week);
            }
            catch (Exception e)
            {
                throw new ArgumentOutOfRangeException(
                    String.Format("Unknown year, week combination ({0}, {1})",
                        year, week), e);
            }
        }

        /// <summary>
        /// Expects the yyyyww digits produced by ToString, for example "202053" for week 53 of
        /// 2020. A parse failure is also rethrown as ArgumentOutOfRangeException.
        /// </summary>
        public YearWeek(string yearWeek)
        {
            try
            {
                int yearWeekInt = int.Parse(yearWeek);
                Year = yearWeekInt / 100;
                Week = yearWeekInt % 100;
                FirstDayOfWeek = CalculateFirstDayOfWeek(Year, Week);
            }
            catch (Exception e)
            {
                throw new ArgumentOutOfRangeException(
                    "Unknown year, week combination (" + yearWeek + ")", e);
            }
        }

        /// <summary>
        /// Same yyyyww encoding as ToInt, for example 202101 gives year 2021 and week 1.
        /// </summary>
        public YearWeek(int yw)
        {
            try
            {
                Year = yw / 100;
                Week = yw % 100;
                FirstDayOfWeek = CalculateFirstDayOfWeek(Year, Week);
            }
            catch (Exception e)
            {
                throw new ArgumentOutOfRangeException(
                    String.Format("Unknown year, week combination ({0})", yw),
                    e);
            }
        }

        public static YearWeek Now
        {
            get { return new YearWeek(DateTime.Now); }
        }

        public static YearWeek UtcNow
        {
            get { return new YearWeek(DateTime.UtcNow); }
        }

        public int CompareTo(object obj)
        {
            // Any object that is not a YearWeek becomes null and compares as -1 instead of
            // throwing.
            return CompareTo(obj as YearWeek);
        }

        public int CompareTo(YearWeek other)
        {
            // Only the sign is meaningful. For example, 202101 - 202053 = 48. Null sorts after
            // every instance.
            return other == null ? -1 : ToInt() - other.ToInt();
        }

        public bool Equals(YearWeek other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            //Get rid off null and compare equality
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == GetType() && Equals((YearWeek)obj);
        }

        public int ToInt()
        {
            // Because Week is below 100, yyyyww ordering matches chronological order.
            return Year * 100 + Week;
        }

        public override string ToString()
        {
            return ToInt().ToString();
        }

        public string WeekSlashYear
        {
            get { return $"{Week}/{Year}"; }
        }

        /// <summary>
        /// Steps from the Monday and recomputes, so year boundaries are handled through the
        /// DateTime constructor.
        /// </summary>
        public YearWeek Add(int weeks)
        {
            return new YearWeek(FirstDayOfWeek.AddDays(weeks*7));
        }

        public YearWeek Add(TimeSpan timeSpan)
        {
            return new YearWeek(FirstDayOfWeek.Add(timeSpan));
        }


        /// <summary>
        ///     Returns the first day of the week of the current instance.
        /// </summary>
        public DateTime FirstDayOfWeek { get; }


        public DateTime LastDayOfWeek
        {
            get { return FirstDayOfWeek.LastDayOfWeek(); }
        }

        public override int GetHashCode()
        {
            // Matches ==, which compares ToInt.
            return ToInt();
        }

        #region HELPER METHODES

        private static DateTime CalculateFirstDayOfWeek(int year, int week)
        {
            // The valid range is 1 to 52 or 53, depending on the year.
            if (week < 1 || week > GetMaxWeekNumberOfYear(year))
            {
                throw new ArgumentException(
                    $"Invalid week number: {week}");
            }

            //We start off by taking January 1st for the year and checking what week it falls in.

            var result = new DateTime(year, 1, 1);
            int foundWeek = 0;

            // Jumps ahead from 1 Jan, landing on week - 2 or week - 1 depending on whether 1 Jan
            // lies in the previous year's last week, so the loop needs only one or two steps. For
            // week 10 that is 56 days.
            if (week > 2)
            {
                foundWeek = week - 2;
                result = result.AddDays(foundWeek*7);
            }

            //We then add a week until we reach the week we are looking for.
            while (foundWeek < 54 && week != GetWeekNumberIso8601(result))
            {
                result = result.AddDays(7);
                foundWeek++;
            }

            if (foundWeek != 54)
            {
                // Returns that week's Monday at midnight.
                return result.FirstDayOfWeek().Date;
            }

            //If no week is found return an error.
            throw new ArgumentException(
                String.Format("Invalid week number {0}/{1}", week, year));
        }

        #endregion

        #region OPERATORS

        public static bool operator ==(YearWeek c1, YearWeek c2)
        {
            var null1 = ReferenceEquals(c1, null);
            var null2 = ReferenceEquals(c2, null);

            //The tricky part is the null checks - technically not necessary if you identify equality as throwing an NRE
            if (null1 && null2)
            {
                return true; //Both are null, they're equal
            }

            if (null1 || null2)
            {
                return false; //One or other (but not both) is null - not equal unless the null is being compared to itself
            }

            //If we're here they're both not null - identify yourself!
            return c1.ToInt() == c2.ToInt();
        }

        public static bool operator !=(YearWeek c1, YearWeek c2)
        {
            return !(c1 == c2);
        }

        /// <summary>
        /// Unlike ==, the relational operators throw NullReferenceException on a null operand.
        /// </summary>
        public static bool operator <(YearWeek c1, YearWeek c2)
        {
            return c1.ToInt() < c2.ToInt();
        }

        public static bool operator >=(YearWeek c1, YearWeek c2)
        {
            return !(c1 < c2);
        }

        public static bool operator >(YearWeek c1, YearWeek c2)
        {
            return c1.ToInt() > c2.ToInt();
        }

        public static bool operator <=(YearWeek c1, YearWeek c2)
        {
            return !(c1 > c2);
        }


        public static int operator -(YearWeek leftOperand, YearWeek rightOperand)
        {
            // Both operands are Mondays at midnight, so this is whole weeks. For example, 202101 -
            // 202052 is 2 when 2020 has 53 weeks.
            TimeSpan difference = leftOperand.FirstDayOfWeek - rightOperand.FirstDayOfWeek;
            return (int)difference.TotalDays / 7;
        }

        #endregion
    }
}
