/*
 * Collects the corrections of every publication in an outfit that were issued or cancelled in a
 * given week, leaves out chart updates that are not in force and the Unknown type, and orders them
 * by the publication's SortValue.
 */
using Chartplanner.DbModel;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Dalmefen.Shared.Net.DateTimeHelpers;
using System.Collections.Generic;
using System.Linq;

namespace Chartplanner.NTM.Repository
{
    public class GetNtmOutfitWeeklyCorrections
    {
        public List<NtmCorrection> Get(NtmOutfit ntmOutfit, int week, int year)
        {
            Check.Argument.IsNotNull(ntmOutfit, "ntmOutfit");
            // The upper limit for week comes from the year and is checked before the year's own
            // range.
            Check.Argument.IsNotOutOfRange(week, 1, YearWeek.GetMaxWeekNumberOfYear(year), "week");
            Check.Argument.IsNotOutOfRange(year, 2000, 2500, "year");

            return ntmOutfit.Publication.
                //Used SelectMany, so that it does not include publication in the list 
                SelectMany(o => o.NtmCorrection).
                Where(c => (c.Year == year && c.Week == week || c.CancelledYear == year && c.CancelledWeek == week)).
                Where(c => !(c.NtmCorrectionType == (int)NtmCorrectionType.ChartUpdate && !c.Inforce)). //exclude not inforce
                Where(c => !(c.NtmCorrectionType == (int)NtmCorrectionType.Unknown)).
                OrderBy(c => c.Publication.SortValue).ToList();
        }
    }
}
