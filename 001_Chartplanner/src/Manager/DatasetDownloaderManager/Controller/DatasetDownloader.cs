/*
 * Downloads, merges, exports and imports chart datasets for a vessel, and reports which of them
 * are on disk. UpdateDataSets refreshes the vessel's subscription list and keeps only the
 * requested datasets. It then handles each dataset in turn. It skips the dataset when the
 * completed index for the subscribed version exists. Otherwise it recovers under the merge lock,
 * downloads into the temp cache under the download lock, then merges and clears the temp cache
 * under the merge lock. The query methods compare the subscription list, which maps a dataset name
 * to a version date, with the completed index files in the indexes directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.Manager.DatasetDownloaderManager.Function;
using Chartplanner.Utils.IO;
using Dalmefen.Shared.Net.DateTimeHelpers;
using Serilog;

namespace Chartplanner.Manager.DatasetDownloaderManager.Controller
{
    /// <summary>
    /// Thrown by UpdateDataSets when the vessel is subscribed to none of the requested datasets.
    /// </summary>
    [Serializable]
    class NotSubscribedToDatasetException : Exception
    {
        public NotSubscribedToDatasetException()
        {
        }

        public NotSubscribedToDatasetException(string message) : base(message)
        {
        }

        public NotSubscribedToDatasetException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, used when an instance of this exception is deserialized.
        /// </summary>
        protected NotSubscribedToDatasetException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    public class DatasetDownloader : FunBase, IDatasetDownloaderController
    {
        /// <summary>
        /// Fetches the missing files of a dataset version into the temp cache; Merge later reads
        /// them from there.
        /// </summary>
        private readonly IDownloadDatasetUpdates _downloadDatasetUpdates;

        public DatasetDownloader(IDownloadDatasetUpdates downloadDatasetUpdates, DatasetManagerFactory factory) : base(factory)
        {
            _downloadDatasetUpdates = downloadDatasetUpdates;
        }

        public void DownloadDataSubscriptionsList(int encOnlineId, string userNoteOnFailure = null)
        {
            // With a note the caller retries on its own: retry quietly for the auto-retry period, then ask once with the note.
            new DownloadRetryHelper().DoWithRetries(() => factory.Functions.DownloadIndexes.DownloadDataSubscriptionsList(encOnlineId, WebRetryMode.NoRetry),
                userNoteOnFailure == null ? WebRetryMode.AskEveryRetry : WebRetryMode.AutoRetryPeriodThenAskUser,
                $"Downloading data subscriptions list for vessel {encOnlineId}{Environment.NewLine}{userNoteOnFailure}", factory.CancellationToken, factory.PauseToken, factory.ProgressReporter);
        }

        /// <summary>
        /// Returns null unless the dataset has a completed index file. The names from
        /// GetCompletedDatasetNames are upper case and Contains compares exactly, so a name such as
        /// "enc" never matches.
        /// </summary>
        public YearWeek GetYearWeekOfCompletedDataset(string dataset)
        {
            var isComplete = GetCompletedDatasetNames().Contains(dataset);
            if (!isComplete)
            {
                return null;
            }

            return factory.Functions.GetCachedYearWeek.GetYearWeek(dataset);
        }

        /// <summary>
        /// Throws NotSubscribedToDatasetException when none of datasetNames is in the vessel's
        /// subscription list, and also when no names are passed. Requested names that are not
        /// subscribed are dropped without a message.
        /// </summary>
        public void UpdateDataSets(int encOnlineId, WebRetryMode webRetryMode, params string[] datasetNames)
        {
            factory.ProgressReporter?.SetMessage("Downloading subscription info");
            factory.ProgressReporter?.SetPercentageCompleted(50);
            factory.Functions.DownloadIndexes.DownloadDataSubscriptionsList(encOnlineId, webRetryMode);
            var subscribedDatasets =  factory.Functions.DownloadIndexes.GetDataSubscriptionsList(encOnlineId).Where(x => datasetNames.Contains(x.Key)).ToList();
            if (!subscribedDatasets.Any())
            {
                var message = $"Vessel {encOnlineId} is currently not subscribed to dataset(s) '{String.Join(",", datasetNames)}'";
                throw new NotSubscribedToDatasetException(message);
            }
            factory.ProgressReporter?.SetPercentageCompleted(100);
            // Datasets are updated one after another. An exception from one dataset stops the loop
            // and leaves the rest untouched.
            subscribedDatasets.ForEach(p => UpdateDataset(encOnlineId, p.Key, p.Value, webRetryMode));
            factory.ProgressReporter?.SetPercentageCompleted(100);
            factory.ProgressReporter?.SetMessage("Updating " + string.Join(", ", subscribedDatasets.Select(p => DatasetFriendlyName.Convert(p.Key))) + " complete");
        }

        private void UpdateDataset(int encOnlineId, string dataset, DateTime versionDate, WebRetryMode mode)
        {
            // The completed index for this exact version is written only as the last step of
            // Merge, so its presence means this version is fully merged.
            if (File.Exists(factory.Functions.GetPathTo.CompletedDatasetIndexFilename(dataset, versionDate)))
            {
                var message = "No new updates available for " + DatasetFriendlyName.Convert(dataset);
                factory.ProgressReporter?.SetMessage(message);
                Log.Information(message);
                return;
            }

            // Recover runs before downloading so that files left by an interrupted merge go back
            // into the temp cache, where the next merge reads its source files.
            factory.Functions.DatasetLockHelper.DoMergeWithProperLocks(dataset, () =>
            {
                factory.Functions.MergeUpdate.Recover(dataset);
            });

            var retryCount = 0;
            var success = false;
            var tempCacheIndexFilename = factory.Functions.GetPathTo.TempCacheIndexFilename(dataset, versionDate);
            // Allows four attempts: retryCount is 0, 1, 2 and 3 before the check fails at 4. Only
            // ArgumentException is caught, so any other exception leaves the method before the
            // merge.
            while (!success && retryCount++ <= 3)
            {
                try
                {
                    factory.Functions.DatasetLockHelper.DoDownloadWithProperLocks(dataset, () =>
                    {
                        _downloadDatasetUpdates.DownloadMissingFilesIntoTempCache(dataset, versionDate, mode);
                        factory.Functions.ReportDatasetEventAtShip.Report(encOnlineId, dataset, versionDate,
                            DatasetEventEnum.Downloaded,
                            DateTime.UtcNow);
                        // Set only after both the download and the event report succeed without
                        // throwing.
                        success = true;
                    });
                }
                catch (ArgumentException e)
                {
                    Log.Error(e, e.Message);
                    factory.ProgressReporter?.SetMessage("Error encountered while parsing the index.json file.");
                    // Deletes the temp index and fetches it again without retry, so the next
                    // attempt reads a fresh index.json. An exception from the re-fetch leaves the
                    // method.
                    File.Delete(tempCacheIndexFilename);
                    new DataSubscriptionFunction(factory).GetOrDownloadDatasetIndexInTempCache(dataset, versionDate, WebRetryMode.NoRetry);
                }
            }

            // The temp cache is removed only after Merge returns. If Merge throws, the cache stays
            // on disk for a later run.
            factory.Functions.DatasetLockHelper.DoMergeWithProperLocks(dataset, () =>
            {
                factory.Functions.MergeUpdate.Merge(dataset, versionDate);
                factory.Functions.RemoveTempCache.Remove(dataset);
            });
        }

        public void ExportToUsbStick(string dataset, char driveLetter, int encOnlineId)
        {
            factory.Functions.DatasetLockHelper.DoExportWithProperLocks(dataset, () =>
            {
                factory.Functions.ExportDataSetToDrive.ExportCompletedDataset(dataset, driveLetter);
            });
            factory.ProgressReporter?.SetPercentageCompleted(100);
            factory.ProgressReporter?.SetMessage($"Export {DatasetFriendlyName.Convert(dataset)} to {driveLetter} completed");
        }

        public void ExportToPath(string dataset, string path, int encOnlineId)
        {
            factory.Functions.DatasetLockHelper.DoExportWithProperLocks(dataset, () =>
            {
                factory.Functions.ExportDataSetToPath.ExportCompletedDataset(dataset, path);
            });
            factory.ProgressReporter?.SetPercentageCompleted(100);
            factory.ProgressReporter?.SetMessage("Export " + DatasetFriendlyName.Convert(dataset) + " completed");
        }

        /// <summary>
        /// The first call imports from the ENC4SAT cache. Every later call asks the user for a
        /// directory instead, because ImportFromEnc4Sat always sets the setting.
        /// </summary>
        public void ImportData()
        {
            var enc4SatCacheDone = Settings.GlobalSettingsManager.GetSetting(s => s.Enc4SatcacheImportDone);
            if (enc4SatCacheDone)
            {
                ImportFromDirectory();
            }
            else
            {
                ImportFromEnc4Sat();
            }
            factory.ProgressReporter?.SetPercentageCompleted(100);
            factory.ProgressReporter?.SetMessage("Import done");
        }

        private void ImportFromDirectory()
        {
            // dir starts empty because the lambda may not run. Without a current Application
            // nothing is shown, userDidChooseDirectory stays false and nothing is imported.
            string dir = String.Empty;
            var userDidChooseDirectory = false;
            // The folder dialog must run on the UI thread, so it is marshalled through the
            // dispatcher and waited for.
            Application.Current?.Dispatcher?.Invoke(() => userDidChooseDirectory = (new IoFactory()).Controller.OpenFileDialogController.ChooseExistingDirectory(out dir));
            if (userDidChooseDirectory)
            {
                factory.ProgressReporter?.SetMessage("Importing data from " + dir);
                factory.Functions.ImportDataset.ImportFromDirectory(dir);
            }
        }

        private void ImportFromEnc4Sat()
        {
            try
            {
                var dvdCacheDirs = factory.Functions.WtfEnc4SatCacheFinder.GetDvdCacheDirs();
                foreach (var dir in dvdCacheDirs)
                {
                    factory.ProgressReporter?.SetMessage("Importing " + Path.GetFileName(dir) + " from ENC4SAT");
                    factory.Functions.ImportDataset.ImportFromEnc4SatCache(dir);
                }
            }
            finally
            {
                // In finally, so a failed or partial ENC4SAT import is not tried again; the next
                // ImportData goes to ImportFromDirectory.
                Settings.GlobalSettingsManager.SaveSetting(s => s.Enc4SatcacheImportDone = true);
            }
        }

        /// <summary>
        /// Subscribed datasets without a completed index for the subscribed version. Except also
        /// removes duplicate names.
        /// </summary>
        public List<string> GetIncompleteDatasetNames(int encOnlineId)
        {
            var subscribedDatasets = GetSubscribedDatasetNames(encOnlineId);
            var upToDateDatasets = GetUpToDateDatasetNames(encOnlineId);
            return subscribedDatasets.Except(upToDateDatasets).ToList();
        }

        public List<string> GetSubscribedDatasetNames(int encOnlineId)
        {
            return factory.Functions.DownloadIndexes.GetDataSubscriptionsList(encOnlineId).Select(p => p.Key).ToList();
        }

        /// <summary>
        /// A dataset counts only if the index file for the exact subscribed version date exists. A
        /// dataset holding an older version is therefore not up to date.
        /// </summary>
        internal List<string> GetUpToDateDatasetNames(int encOnlineId)
        {
            var vesselSubscriptions = factory.Functions.DownloadIndexes.GetDataSubscriptionsList(encOnlineId);
            var datasetsThatMatchesSubscriptionVersion = new List<string>(vesselSubscriptions.Count);
            foreach (var subscription in vesselSubscriptions)
            {
                var dataset = subscription.Key;
                var date = subscription.Value;
                var localIndexFile = factory.Functions.GetPathTo.CompletedDatasetIndexFilename(dataset, date);
                if (File.Exists(localIndexFile))
                {
                    datasetsThatMatchesSubscriptionVersion.Add(dataset);
                }
            }

            return datasetsThatMatchesSubscriptionVersion;
        }

        /// <summary>
        /// Returns an empty list when the indexes directory does not exist. Subdirectories are not
        /// searched.
        /// </summary>
        public List<string> GetCompletedDatasetNames()
        {
            var ret = new List<string>();
            var indexPath = factory.Functions.GetPathTo.IndexesDirectory();
            if (!Directory.Exists(indexPath)) return ret;
            var completedDatasetsIndexFiles = Directory.GetFiles(indexPath, "Index-*.json", SearchOption.TopDirectoryOnly);
            foreach (var index in completedDatasetsIndexFiles)
            {
                // Example: "...\Index-ENC-2021.json" becomes "...\ENC.2021.JSON" after
                // upper-casing and the replacements. The two GetFileNameWithoutExtension calls
                // then give "ENC.2021" and "ENC". The result is therefore always upper case.
                var dataset = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(index.ToUpper().Replace("INDEX-", string.Empty).Replace("-", ".")));
                ret.Add(dataset);
            }
            return ret;
        }
    }
}
