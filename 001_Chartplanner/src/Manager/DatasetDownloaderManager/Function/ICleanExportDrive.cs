/*
 * Cleans an export directory. GetExistingFiles lists its files, and Clean gets their full names
 * together with the names that should remain.
 */
using System.Collections.Generic;
using System.IO;


namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface ICleanExportDrive
    {
        List<FileInfo> GetExistingFiles(string directory);

        void Clean(string directoryToClean, List<string> fullNamesOfExistingFiles,
            List<string> filesThatShouldRemain);
    }
}
