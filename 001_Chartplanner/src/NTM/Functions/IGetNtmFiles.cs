/*
 * Contract for finding Ntm files for a YearWeek: the available sections as a string-to-string
 * dictionary, and a weekly PDF path string for a selected section or provider.
 */
using System.Collections.Generic;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.NTM.Functions
{
    public interface IGetNtmFiles
    {
        Dictionary<string, string> GetAvailableNtmSections(YearWeek yearWeek);

        string GetNtmSectionWeeklyPdf(string ntmSelected, YearWeek yearWeek);

        string GetNtmOtherWeeklyPdf(string ntmProviderSelected, YearWeek yearWeek);
    }
}
