using System.IO;
using Chartplanner.Storage.Locations;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.NTM.Functions
{
    /// <summary>
    /// The NtM folder holds one folder a week, named yyyyww (as the importer stores them); the
    /// notices of other providers of that week lie in its "extra" folder.
    /// </summary>
    public class GetNtmFolderPath : IGetNtmFolderPath
    {
        private const string ExtraFolderName = "extra";

        public string GetExtraFolder(YearWeek yearWeek)
        {
            return Path.Combine(GetNtmFolder(yearWeek), ExtraFolderName);
        }

        public string GetNtmFolder(YearWeek yearWeek)
        {
            return Path.Combine(GetRootFolder(), yearWeek.ToString());
        }

        public string GetRootFolder()
        {
            return NtmLocations.FullNtmFolderPath;
        }
    }
}
