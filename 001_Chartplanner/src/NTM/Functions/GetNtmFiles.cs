using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.NTM.Functions
{
    /// <summary>
    /// The sections of a week are the PDF files in its week folder: the key is the file name
    /// without extension, the value the name shown.
    /// </summary>
    public class GetNtmFiles : IGetNtmFiles
    {
        private readonly IGetNtmFolderPath _folderPath;

        public GetNtmFiles(IGetNtmFolderPath folderPath)
        {
            _folderPath = folderPath;
        }

        public Dictionary<string, string> GetAvailableNtmSections(YearWeek yearWeek)
        {
            return PdfFilesIn(_folderPath.GetNtmFolder(yearWeek));
        }

        public string GetNtmSectionWeeklyPdf(string ntmSelected, YearWeek yearWeek)
        {
            return ExistingPdf(_folderPath.GetNtmFolder(yearWeek), ntmSelected);
        }

        public string GetNtmOtherWeeklyPdf(string ntmProviderSelected, YearWeek yearWeek)
        {
            return ExistingPdf(_folderPath.GetExtraFolder(yearWeek), ntmProviderSelected);
        }

        internal static Dictionary<string, string> PdfFilesIn(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return new Dictionary<string, string>();
            }

            return Directory.GetFiles(folder, "*.pdf", SearchOption.TopDirectoryOnly)
                .Select(Path.GetFileNameWithoutExtension)
                .OrderBy(name => name)
                .ToDictionary(name => name, name => name.Replace('_', ' '));
        }

        private static string ExistingPdf(string folder, string name)
        {
            // Null when the file is not there, so nothing is loaded.
            var pdf = Path.Combine(folder, name + ".pdf");
            return File.Exists(pdf) ? pdf : null;
        }
    }
}
