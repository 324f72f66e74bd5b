/*
 * Counts in-force corrections of types 1, 2 and 3 that are still marked as not corrected, using
 * raw SQL over the shared SQLite context. Counts are given for one outfit and week, for all active
 * outfits in a week, for every publication in a week, or grouped by year and week for a list of
 * publication ids. Outfit membership comes from the ntmoutfititem table.
 */
using Chartplanner.DbModel;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using Dalmefen.Shared.Net.DateTimeHelpers;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Chartplanner.NTM.Repository
{
    public class GetNumberOfOutstandingCorrections
    {
        /// <summary>
        /// Returns the number of outstanding corrections for a specific outfit and week
        /// </summary>
        /// <param name="currentOutfit"></param>
        /// <param name="week"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public int? Get(NtmOutfit currentOutfit, int week, int year)
        {
            Check.Argument.IsNotNull(currentOutfit, "currentOutfit");
            Check.Argument.IsNotOutOfRange(week, 1, YearWeek.GetMaxWeekNumberOfYear(year), "week");
            Check.Argument.IsNotOutOfRange(year, 2000, 2500, "year");



            // The named parameters bind to the @id, @week and @year placeholders in the query.
            var _outfitId = new SQLiteParameter("id", currentOutfit.Id);
            var _week = new SQLiteParameter("week", week);
            var _year = new SQLiteParameter("year", year);

            // Each correction is counted once for every outfit item that links its publication to
            // this outfit.
            var query = @"select count(*)
                            from ntmcorrection c
                            join ntmoutfititem i on c.publicationId = i.publicationid
                           where i.ntmoutfitid = @id and c.year = @year and c.week = @week and c.inforce = 1
                                 and (c.ntmcorrectiontype in (1,2,3))
                                 and corrected = 0";



            // count(*) returns exactly one row even when nothing matches, so Single() gets that
            // row and the result is 0 rather than null.
            return DatabaseConnectionManager.Entities.Database.SqlQuery<int>(query, _outfitId, _week, _year).Single();

        }

        /// <summary>
        /// Returns the number of outstanding corrections for all outfits on a specific week
        /// </summary>
        /// <param name="week"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public int? GetActiveOutfits( int week, int year)
        {
            Check.Argument.IsNotOutOfRange(week, 1, YearWeek.GetMaxWeekNumberOfYear(year), "week");
            Check.Argument.IsNotOutOfRange(year, 2000, 2500, "year");

            var _week = new SQLiteParameter("week", week);
            var _year = new SQLiteParameter("year", year);

            // The IN subquery counts each correction once, even when its publication belongs to
            // several active outfits.
            var query = @"select count(*)
                            from ntmcorrection c
                           where c.year = @year and c.week = @week and c.inforce = 1
                                 and (c.ntmcorrectiontype in (1,2,3))  and corrected = 0
                                 and c.publicationid in ( select i.publicationid
                            from ntmoutfititem i
                            join ntmoutfit o on o.id = i.NtmOutfitId and o.IsActive = 1)";

            return DatabaseConnectionManager.Entities.Database.SqlQuery<int>(query, _week, _year).Single();

        }


        /// <summary>
        /// Returns the total number of outstanding corrections for the worldset
        /// </summary>
        /// <param name="week"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public int? GetWorldSet( int week, int year)
        {
            Check.Argument.IsNotOutOfRange(week, 1, YearWeek.GetMaxWeekNumberOfYear(year), "week");
            Check.Argument.IsNotOutOfRange(year, 2000, 2500, "year");

            var _week = new SQLiteParameter("week", week);
            var _year = new SQLiteParameter("year", year);

            // The join on publication limits the count to corrections whose publication row
            // exists.
            var query = @"select count(*)
                            from ntmcorrection c
                            join publication p on c.publicationId = p.id
                           where c.year = @year and c.week = @week and c.inforce = 1
                                 and (c.ntmcorrectiontype in (1,2,3))
                                 and corrected = 0";

            return DatabaseConnectionManager.Entities.Database.SqlQuery<int>(query, _week, _year).Single();

        }

        /// <summary>
        /// Row shape for the grouped query in GetYearWeekOutstandingPublications.
        /// </summary>
        public struct OutstandingYearWeek
        {
            public int Year { get; set; }
            public int Week { get; set; }
            public int OutStanding { get; set; }
        }


        public List<OutstandingYearWeek> GetYearWeekOutstandingPublications(List<long> publicationIds)
        {
            Check.Argument.IsNotNull(publicationIds, "publicationIds");

            // An empty id list returns an empty result without running a query.
            if (!publicationIds.Any())
                return new List<OutstandingYearWeek>();

            // The ids are joined into the IN list, so [3, 7] becomes "3,7".
            string strPublicationIds = string.Join(",", publicationIds);

            // Gives one row per year and week that has outstanding corrections among these
            // publications, newest week first; weeks with none do not appear.
            var query = " select year, week, count(*) AS Outstanding" +
                " from ntmcorrection c" +
                "  where c.inforce = 1 and (c.ntmcorrectiontype in (1, 2, 3))   " +
                " and corrected = 0 and(c.publicationId IN( " + strPublicationIds + " ))" +
                " group by year, week " +
                 " order by year desc, week desc";

            IEnumerable<OutstandingYearWeek> list  = DatabaseConnectionManager.Entities.Database.SqlQuery<OutstandingYearWeek>(query);

            return list.ToList();
        }


    }
}
