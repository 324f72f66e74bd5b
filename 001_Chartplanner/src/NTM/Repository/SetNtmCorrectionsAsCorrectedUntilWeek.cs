/*
 * Marks as corrected every correction of the outfit's publications up to and including a given
 * week, in one SQL update.
 */
using Chartplanner.DbModel;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.NTM.Repository
{
    public class SetNtmCorrectionsAsCorrectedUntilWeek
    {
        public void Set(NtmOutfit ntmOutfit, int year, int week)
        {
            Check.Argument.IsNotNull(ntmOutfit, "ntmOutfit");
            Check.Argument.IsNotOutOfRange(week, 1, YearWeek.GetMaxWeekNumberOfYear(year), "week");
            Check.Argument.IsNotOutOfRange(year, 2000, 2500, "year");

            // Weeks compare as year*100+week, so for 2024 week 5 the limit is 202405 and 2023 week
            // 52 (202352) is included; type, in-force state and the current flag are not checked.
            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand("update Ntmcorrection set corrected = 1 " +
                                                                          "where ((year*100)+week) <= " + (year * 100 + week) +
                                                                          " and  PublicationId in (select publicationId from NtmOutfitItem where NtmOutfitId = " + ntmOutfit.Id + ")");
        }
    }
}
