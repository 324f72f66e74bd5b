/*
 * Exports a completed dataset to a drive given by its letter; the target folder comes from
 * GetPathTo.UsbDrivePath. It reads the dataset index to get the relative paths that must end up on
 * the drive. It deletes control and obsolete files, copies the dataset files from the completed
 * directory, and prunes empty folders. Progress messages name the drive letter rather than the
 * folder.
 */
using System.IO;
using System.Linq;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class ExportDatasetToDrive : FunBase, IExportDatasetToDrive
    {
        public ExportDatasetToDrive(DatasetManagerFactory factory) : base(factory) { }

        public void ExportCompletedDataset(string dataset, char driveLetter)
        {
            factory.ProgressReporter?.SetMessage($"Exporting {DatasetFriendlyName.Convert(dataset)} to {driveLetter}");

            if (string.IsNullOrEmpty(dataset))
            {
                throw new System.ArgumentException("dataset");
            }

            var pathTo = factory.Functions.GetPathTo;
            var datasetIndexFileName = pathTo.CompletedDatasetIndexFilename(dataset);
            var datasetIndex = factory.Functions.DownloadIndexes.ReadDatasetIndex(File.ReadAllText(datasetIndexFileName));
            var filesThatShouldRemain = datasetIndex.Files.Files.Select(f => f.Path).ToList();

            // The letter is mapped to a folder here, and every later step works on that folder.
            var driveDir = pathTo.UsbDrivePath(driveLetter);
            var existingFiles = factory.Functions.CleanExportDrive.GetExistingFiles(driveDir);
            factory.Functions.CleanExportDrive.Clean(driveDir, existingFiles.Select(f => f.FullName).ToList(), filesThatShouldRemain);

            var fromBase = pathTo.CompletedDatasetDirectory(dataset);

            factory.ProgressReporter?.SetMessage($"Copying files for {DatasetFriendlyName.Convert(dataset)} to {driveLetter}");
            factory.Functions.CopyDataset.CopyUsingFileList(filesThatShouldRemain, existingFiles, fromBase, driveDir);

            factory.ProgressReporter?.SetMessage($"Removing empty dirs from {driveDir}");
            // If driveDir is a drive root it is never deleted, because RemoveEmptyDirs skips
            // roots.
            RemoveEmptyDirs(driveDir);
            factory.ProgressReporter?.SetMessage($"Export {DatasetFriendlyName.Convert(dataset)} to {driveLetter} done");
        }
    }
}
