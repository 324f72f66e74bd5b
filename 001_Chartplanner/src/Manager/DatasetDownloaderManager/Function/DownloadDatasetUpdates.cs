/*
 * Fetches a dataset's index, rejects it if any listed path is too long or would resolve outside
 * the dataset's temp cache folder, then builds a queue of missing or changed files and downloads
 * them in parallel into that folder. The index comes from DownloadIndexes, the work list from
 * GetMissingAndChangedFiles and each file from DownloadFileIndexFile, with paths from GetPathTo.
 * Downloads above 1024 MB may first need the user's consent. The workers share the queue and a
 * done counter, and the counter is guarded by a static lock that also serializes progress updates.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    /// <summary>
    ///     Add missing and changed files of a dataset to the temp cache
    /// </summary>
    public class DownloadDatasetUpdates : FunBase, IDownloadDatasetUpdates
    {
        /// <summary>
        /// Static, so one lock is shared by every instance and every worker thread; it guards
        /// doneCount and the percentage it produces.
        /// </summary>
        private static readonly object progressGuard = new object();
        private readonly IAskUser _askUser;

        public DownloadDatasetUpdates(IAskUser askUser, DatasetManagerFactory factory) : base(factory)
        {
            _askUser = askUser;
        }

        /// <summary>
        ///     Get the dataset's index and download its missing and changed files into the temp cache
        /// </summary>
        public void DownloadMissingFilesIntoTempCache(string dataset, DateTime time, WebRetryMode webRetryMode)
        {
            //Get the index file from the given dataset
            var dataSubscription =
                factory.Functions.DownloadIndexes.GetOrDownloadDatasetIndexInTempCache(dataset, time, webRetryMode);
            
            // Both checks throw DatasetDownloaderException, so a bad index stops the run before
            // the difference scan, before any folder is created and before any download starts.
            AssertFileNameLengths(dataset, dataSubscription.Files.Files);
            AssertFilePathsInsideDirectory(dataset, dataSubscription.Files.Files);

            // Now we extract the differences between the local 'TEMP' directory and the index file and download those
            // files.
            var getMissingAndChangedFiles = factory.Functions.GetMissingAndChangedFiles;
            // Set by Get to the byte total of the queued files, converted to megabytes and rounded
            // up.
            decimal totalMegabytes;
            var filesToDownload =
                getMissingAndChangedFiles.Get(dataset,
                    new ConcurrentQueue<FileIndexFile>(dataSubscription.Files.Files), out totalMegabytes);

            var numOfFilesToDownload = filesToDownload.Count;

            // The limit is in megabytes, so only totals above 1 GB need confirmation; a total of
            // exactly 1024 MB goes ahead without asking.
            var confirmDownload = totalMegabytes > 1024;

            var silentDownload = GlobalSettingsManager.GetSetting(s => s.AutoUpdateEncData);
            // The question is skipped when nothing is queued, when the AutoUpdateEncData setting
            // is on, or for the "AVCSAIOCD" dataset.
            if (numOfFilesToDownload > 0 && confirmDownload && !silentDownload && dataset != "AVCSAIOCD")
            {
                // first ask user for confirmation; then do the download.
                if (_askUser.Question("Continue updating " + DatasetFriendlyName.Convert(dataset),
                        string.Format("{0} MB needs to be downloaded, do you want to continue?", totalMegabytes))
                    != DialogResultEnum.Yes)
                {
                    // Any answer other than Yes reports and logs the abort, then throws
                    // OperationCanceledException, so nothing is downloaded and the caller has to
                    // handle the cancellation.
                    factory.ProgressReporter?.SetMessage("Update " + DatasetFriendlyName.Convert(dataset) +
                                                         " was aborted");
                    var msg = $"User aborted the download of {dataset} ({totalMegabytes} MB)";
                    new LoggingFactory().Controller.CpLogger.Log(msg);
                    throw new OperationCanceledException(msg);
                }
            }

            new LoggingFactory().Controller.CpLogger.Log(
                $"Downloading {DatasetFriendlyName.Convert(dataset)} updates ({numOfFilesToDownload} files; total {totalMegabytes} MB)");

            // Make the directories we need to store the files we download
            var tempCacheDataSetDirectory = factory.Functions.GetPathTo.TempCacheDatasetDirectory(dataset);
            // This runs before InParallel starts, and the workers do not create folders
            // themselves.
            CreateMissingDirs(filesToDownload, tempCacheDataSetDirectory);

            // Now download the files...
            var doneCount = 0;
            factory.ProgressReporter?.SetMessage($"Downloading {numOfFilesToDownload} files for {DatasetFriendlyName.Convert(dataset)}");
            factory.ProgressReporter?.SetMessage("Downloading files for " + DatasetFriendlyName.Convert(dataset));
            factory.ProgressReporter?.SetPercentageCompleted(0);

            var numOfParallelTasks =
                GlobalSettingsManager.GetSetting(s => s.NumberOfParallelTasksForDownload);
            // Both timeouts scale with the worker count: for example, 4 tasks and a 30 s default
            // give each client an initial timeout of 120 s.
            var initialTimeoutSeconds = numOfParallelTasks * GlobalSettingsManager.GetSetting(s => s.DownloadTimeoutSecondsDefault);
            var longTimeoutSeconds = numOfParallelTasks *
                                     GlobalSettingsManager.GetSetting(s => s.DownloadTimeoutSecondsLong);
            // Each worker creates and disposes its own OurWebClient and drains the shared
            // ConcurrentQueue until TryDequeue fails, so each queued file goes to exactly one
            // worker.
            InParallel(numOfParallelTasks, () =>
            {
                using (var webClient = new OurWebClient(initialTimeoutSeconds, longTimeoutSeconds))
                {
                    while (true)
                    {
                        FileIndexFile indexFile;
                        if (!filesToDownload.TryDequeue(out indexFile))
                            break;
                        // indexFile.Path is relative, and AssertFilePathsInsideDirectory has
                        // already made sure that this combination stays under the temp cache
                        // folder.
                        var destination = Path.Combine(tempCacheDataSetDirectory, indexFile.Path);

                        // remove if already exists (should in most cases have a different size)
                        // or else assume broken and overwrite
                        if (File.Exists(destination))
                            File.Delete(destination);

                        // now download
                        factory.Functions.DownloadFileIndexFile.Download(webClient, dataset, indexFile,
                            destination, webRetryMode);
                        // The count only grows after a successful dequeue, so numOfFilesToDownload
                        // is at least 1 and the division cannot be by zero. For example, 3 of 8
                        // files done gives 300/8 = 37 by integer division.
                        lock (progressGuard)
                        {
                            doneCount++;
                            factory.ProgressReporter?.SetPercentageCompleted(
                                (100*doneCount)/numOfFilesToDownload);
                        }
                        // Called once for each finished file, between downloads.
                        OnPauseCancel();
                    }
                }
            });

            new LoggingFactory().Controller.CpLogger.Log(
                $"Downloaded {DatasetFriendlyName.Convert(dataset)} updates ({numOfFilesToDownload} files; total {totalMegabytes} MB)");
        }


        /// <summary>
        /// Resolves the temp cache folder to a full path ending in exactly one separator, then
        /// rejects every index path whose resolved full path does not start with that prefix. For
        /// example, "..\x" fails. The trailing separator keeps a sibling folder such as "dataset2"
        /// from passing as "dataset". The comparison ignores case. All offending paths are logged,
        /// and the exception carries only their count.
        /// </summary>
        private void AssertFilePathsInsideDirectory(string dataset, System.Collections.Generic.List<FileIndexFile> files)
        {
            var baseDir = Path.GetFullPath(factory.Functions.GetPathTo.TempCacheDatasetDirectory(dataset))
                              .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) +
                          Path.DirectorySeparatorChar;
            var bad = files.Where(f => !Path.GetFullPath(Path.Combine(baseDir, f.Path))
                .StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)).ToList();
            if (bad.Any())
            {
                var m = string.Join(Environment.NewLine, bad.Select(f => f.Path));
                new LoggingFactory().Controller.CpLogger.Log("FileNames outside dataset directory:" + Environment.NewLine + m);
                throw new DatasetDownloaderException(
                    $"FileNames outside dataset directory; NumberOfFiles={bad.Count}");
            }
        }

        /// <summary>
        /// Folder length plus one separator plus the relative path must not exceed 259 characters.
        /// For example, a 60-character folder allows relative paths of up to 198 characters. The
        /// message reports 258 minus the longest path as the largest folder length that would fit.
        /// </summary>
        private void AssertFileNameLengths(string dataset, System.Collections.Generic.List<FileIndexFile> files)
        {
            var tempCacheDataSetDirLen = factory.Functions.GetPathTo.TempCacheDatasetDirectory(dataset).Length;
            var bad = files.Where(f => tempCacheDataSetDirLen + 1 + f.Path.Length > 259);
            if (bad.Any())
            {
                var m = string.Join(Environment.NewLine,bad.Select(f => f.Path));
                new LoggingFactory().Controller.CpLogger.Log("FileNames too long:" + Environment.NewLine + m+ ")");
                throw new DatasetDownloaderException(
                    $"FileNames too long; " +
                    $"NumberOfFiles={bad.Count()}; " +
                    $"TempCacheDirLen={tempCacheDataSetDirLen} " +
                    $"which should be at most {258 - files.Max(f => f.Path.Length)} to accommodate this dataset"
                    );
            }
        }
    }
}
