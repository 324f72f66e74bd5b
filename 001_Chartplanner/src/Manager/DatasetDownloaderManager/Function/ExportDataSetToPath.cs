/*
 * Exports a completed dataset to any directory in four steps. It reads the dataset's index from
 * its completed index file to get the relative paths that belong on the target. It cleans the
 * target against that list and copies the files from the completed dataset directory. Finally it
 * prunes empty folders. The sequence matches ExportDatasetToDrive, except that the caller gives
 * the target path directly.
 */
using System.IO;
using System.Linq;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    internal class ExportDataSetToPath : FunBase, IExportDataSetToPath
    {
        public ExportDataSetToPath(DatasetManagerFactory factory) : base(factory) { }

        public void ExportCompletedDataset(string dataset, string path)
        {
            factory.ProgressReporter?.SetMessage($"Exporting {DatasetFriendlyName.Convert(dataset)} to {path}");

            // The progress message is set before this check, so an empty dataset name is still
            // announced before the exception.
            if (string.IsNullOrEmpty(dataset))
            {
                throw new System.ArgumentException("dataset");
            }

            var pathTo = factory.Functions.GetPathTo;
            var datasetIndexFileName = pathTo.CompletedDatasetIndexFilename(dataset);
            var datasetIndex = factory.Functions.DownloadIndexes.ReadDatasetIndex(File.ReadAllText(datasetIndexFileName));
            var filesThatShouldRemain = datasetIndex.Files.Files.Select(f => f.Path).ToList();

            var driveDir = path;
            var existingFiles = factory.Functions.CleanExportDrive.GetExistingFiles(driveDir);
            // existingFiles is read before cleaning and passed to the copy step unchanged, so it
            // still lists files that Clean deleted.
            factory.Functions.CleanExportDrive.Clean(driveDir, existingFiles.Select(f => f.FullName).ToList(), filesThatShouldRemain);

            var fromBase = pathTo.CompletedDatasetDirectory(dataset);

            factory.ProgressReporter?.SetMessage($"Copying files for {DatasetFriendlyName.Convert(dataset)} to {path}");
            factory.Functions.CopyDataset.CopyUsingFileList(filesThatShouldRemain, existingFiles, fromBase, driveDir);

            factory.ProgressReporter?.SetMessage($"Removing empty dirs from {driveDir}");
            // Runs after copying, so folders emptied by Clean but refilled by the copy stay. An
            // emptied target path is itself deleted unless it is a drive root.
            RemoveEmptyDirs(driveDir);
            factory.ProgressReporter?.SetMessage($"Export {DatasetFriendlyName.Convert(dataset)} to {path} done");
        }
    }
}
