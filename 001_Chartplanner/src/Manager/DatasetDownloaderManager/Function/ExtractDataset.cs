/*
 * Unpacks a completed dataset whose folder holds a split 7z archive and returns the folder that
 * callers should read the data from. If no archive is found, that is the completed folder itself.
 * Otherwise the extract folder is wiped, recreated and filled from the archive's first volume.
 */
using System;
using System.IO;
using System.Linq;
using Dalmefen.Helpers.Utils.Zip;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    internal class ExtractDataset : FunBase, IExtractDataset
    {
        public ExtractDataset(DatasetManagerFactory factory) : base(factory)
        {
        }

        /// <summary>
        ///     Extracts the split 7z archive of the completed dataset into the extract directory.
        ///     Returns the completed dataset directory when there is no archive.
        /// </summary>
        public string Extract(string dataset)
        {
            var pathToCachDir = factory.Functions.GetPathTo.CompletedDatasetDirectory(dataset);
            // find start of the zip file.
            var pathToFileZip = GetStartOfZippFile(pathToCachDir);
            // FirstOrDefault yields null when no ".7z.001" volume exists, and this check catches
            // that case.
            if (string.IsNullOrWhiteSpace(pathToFileZip))
                return pathToCachDir;

            var extractDir = factory.Functions.GetPathTo.ExtractDir(dataset);
            // The folder is deleted recursively so that files left over from an earlier extraction
            // do not mix with the new ones.
            if (Directory.Exists(extractDir))
                Directory.Delete(extractDir, true);
            Directory.CreateDirectory(extractDir);
            try
            {
                ExtractZip(pathToFileZip, extractDir);
            }
            catch (Dalmefen.Helpers.Net.Exceptions.ProcessException ex)
            {
                // A failure in the extraction process is rethrown with the archive path and the
                // hint that the cached dataset may be incomplete; the original exception is kept
                // as the inner exception.
                throw new Exception($"Failed extracting archive file '{pathToFileZip}'. " +
                                    $"It is possible that the cached dataset {DatasetFriendlyName.Convert(dataset)} is not complete.", ex);
            }
            return extractDir;
        }

        private string GetStartOfZippFile(string pathToCachDir)
        {
            // Only the top folder is searched, and the first match is used if there are several.
            return Directory.EnumerateFiles(pathToCachDir, "*.7z.001", SearchOption.TopDirectoryOnly).FirstOrDefault();
        }


        private void ExtractZip(string fileName, string destination)
        {
            new ZevenZipCompressFiles().Extract(fileName, destination, null);
        }
    }
}
