/*
 * Contract that gives the Ntm root folder and, for each YearWeek, the Ntm folder and the extra
 * folder.
 */
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.NTM.Functions
{
    public interface IGetNtmFolderPath
    {
        string GetExtraFolder(YearWeek yearWeek);

        string GetNtmFolder(YearWeek yearWeek);

        string GetRootFolder();
    }
}
