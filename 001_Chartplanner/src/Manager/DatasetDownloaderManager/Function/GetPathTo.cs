/*
 * Derives every folder and file location used for datasets from one base path, using the
 * "completed", "tempcache", "extract" and "indexes" subfolders. Most members only combine strings.
 * The completed-index lookups are the only ones that read the disk.
 */
using System;
using System.IO;
using System.Linq;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class GetPathTo : IGetPathTo
    {
        private readonly string _basePath;

        public GetPathTo(string basePath)
        {
            _basePath = basePath;
        }


        public string CompletedDatasetDirectory(string dataset)
        {
            return Path.Combine(CompletedDatasetRootDirectory(), dataset);
        }

        private string CompletedDatasetRootDirectory()
        {
            return Path.Combine(_basePath, "completed");
        }

        public string IndexesDirectory()
        {
            return Path.Combine(_basePath, "indexes");
        }

        public string DataSubscriptionsListFilename(int encOnlineId)
        {
            return Path.Combine(IndexesDirectory(), string.Format(Defines.IndexListFileName, encOnlineId));
        }

        public string CompletedDatasetIndexFilename(string dataset, DateTime date)
        {
            // The date is embedded as yyyyMMddHHmmss, which the "Index-{dataset}-*.json" searches
            // below match.
            return Path.Combine(IndexesDirectory(), string.Format("Index-{0}-{1:yyyyMMddHHmmss}.json", dataset, date));
        }

        public string CompletedDatasetIndexFilename(string dataset)
        {
            var fileNames =
                Directory.EnumerateFiles(IndexesDirectory(), "Index-" + dataset + "-*.json");
            // Exactly one index file is valid: none means the dataset is incomplete, and more than
            // one is reported as an internal error.
            switch (fileNames.Count())
            {
                case 0:
                    throw new DatasetDownloaderException($"Dataset {DatasetFriendlyName.Convert(dataset)} is incomplete");
                case 1:
                    return fileNames.Single();
                default:
                    throw new DatasetDownloaderException(
                        $"Internal error; {DatasetFriendlyName.Convert(dataset)} has more than one completed index file");
            }
        }

        /// <summary>
        /// Unlike the lookup above, this returns false instead of throwing, both when the indexes
        /// folder is missing and when zero or several files match.
        /// </summary>
        public bool CompletedDatasetIndexFileExists(string dataset)
        {
            if (!Directory.Exists(IndexesDirectory()))
                return false;
            return Directory.EnumerateFiles(IndexesDirectory(), "Index-" + dataset + "-*.json").Count() == 1;
        }

        private string TempCacheRootDirectory()
        {
            return Path.Combine(_basePath, "tempcache");
        }

        public string TempCacheDatasetDirectory(string dataset)
        {
            return Path.Combine(TempCacheRootDirectory(), dataset);
        }

        public string TempCacheIndexFilename(string dataset, DateTime date)
        {
            // Temp cache index files sit in the temp cache root, beside the dataset folders,
            // rather than in the indexes folder.
            return Path.Combine(TempCacheRootDirectory(), string.Format("Index-{0}-{1:yyyyMMddHHmmss}.json", dataset, date));
        }

        public string UsbDrivePath(char driveLetter)
        {
            // Returns a drive root such as "E:\".
            return $"{driveLetter}:\\";
        }


        public string ExtractDir(string dataset)
        {
            return Path.Combine(_basePath, "extract", dataset);
        }
    }
}
