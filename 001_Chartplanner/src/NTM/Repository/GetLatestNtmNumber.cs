/*
 * Finds the NoticeCorrectionListString of the newest in-force chart-update correction, either for
 * one publication name or for one year-week, and returns null when nothing matches.
 */
using System.Linq;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;

namespace Chartplanner.NTM.Repository
{
    public class GetLatestNtmNumber
    {
        public string ForPublication(string publication)
        {
            Check.Argument.IsNotEmpty(publication, "publication");

            var inforceCorrections = DatabaseConnectionManager.Entities.NtmCorrection
                .Where(p => p.Publication.PublicationName == publication && p.Inforce && p.NtmCorrectionType == (int)NtmCorrectionType.ChartUpdate).ToList();

            if (!inforceCorrections.Any())
                return null;

            return inforceCorrections.
                OrderByDescending(p => p.Year).
                ThenByDescending(p => p.Week).
                ThenByDescending(p => p.Notice.PadLeft(5, '0')).
                First().
                NoticeCorrectionListString;
        }

        public string ForWeek(int yearWeek)
        {
            // yearWeek is year*100+week and must lie between 200001 and 250000.
            Check.Argument.IsNotOutOfRange(yearWeek, 200001, 250000, "yearWeek");

            // The query combines year and week the same way, so 2024 week 5 matches 202405.
            var inforceCorrections = DatabaseConnectionManager.Entities.NtmCorrection
                .Where(p => (p.Year * 100 + p.Week) == yearWeek && p.Inforce && p.NtmCorrectionType == (int)NtmCorrectionType.ChartUpdate).ToList();

            if (!inforceCorrections.Any())
                return null;

            return inforceCorrections.
                OrderByDescending(p => p.Notice.PadLeft(5, '0')).
                First().
                NoticeCorrectionListString;
        }
    }
}
