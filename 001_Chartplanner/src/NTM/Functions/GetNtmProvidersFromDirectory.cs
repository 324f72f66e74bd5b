using System.Collections.Generic;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.NTM.Functions
{
    /// <summary>
    /// The providers of a week are the PDF files in its "extra" folder, one a provider.
    /// </summary>
    public class GetNtmProvidersFromDirectory : IGetNtmProvidersFromDirectory
    {
        private readonly IGetNtmFolderPath _folderPath;

        public GetNtmProvidersFromDirectory(IGetNtmFolderPath folderPath)
        {
            _folderPath = folderPath;
        }

        public Dictionary<string, string> Get(YearWeek yearWeek)
        {
            return GetNtmFiles.PdfFilesIn(_folderPath.GetExtraFolder(yearWeek));
        }
    }
}
