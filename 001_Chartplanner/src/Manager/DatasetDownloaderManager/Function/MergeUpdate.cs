/*
 * Moves a downloaded dataset version from the temp cache into the completed dataset directory and
 * makes it current. Merge reads the old and new indexes and moves each file. It then deletes files
 * the new index no longer lists. Only after that does it move the new index into place. Recover
 * undoes a merge interrupted before the new index was written. The file moves and deletes run on
 * several workers that share one queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Md5;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class MergeUpdate : FunBase, IMergeDataset
    {
        /// <summary>
        /// Static, so progress updates from all workers of every instance are serialized.
        /// </summary>
        private static readonly object progressGuard = new object();

        public MergeUpdate(DatasetManagerFactory factory) : base(factory)
        {
        }

        public void Merge(string dataset, DateTime datasetTime)
        {
            factory.ProgressReporter?.SetMessage("Merging " + DatasetFriendlyName.Convert(dataset));
            var indexPath = factory.Functions.GetPathTo.IndexesDirectory();
            // Old index files are deleted before any file moves. A merge interrupted after this
            // point leaves the completed directory without an index, which is the state Recover
            // checks for.
            Directory.CreateDirectory(indexPath);
            var localIndexFiles = Directory.GetFiles(indexPath, $"Index-{dataset}-*.json").ToList();
            var existingFiles = new ReadOnlyDictionary<string, FileIndexFile>(new Dictionary<string, FileIndexFile>());
            // The old index is used only when exactly one exists. With none or several,
            // existingFiles stays empty, so every file must come from the temp cache or the merge
            // throws "missing".
            if (localIndexFiles.Count() == 1)
            {
                existingFiles = new ReadOnlyDictionary<string, FileIndexFile>(
                    factory.Functions.DownloadIndexes.ReadDatasetIndex(File.ReadAllText(localIndexFiles.Single())).Files.Files
                        .ToDictionary(f => f.Path, f => f));
            }

            localIndexFiles.ForEach(p => File.Delete(p));

            var tempCacheIndex = factory.Functions.GetPathTo.TempCacheIndexFilename(dataset, datasetTime);
            var dataSubscription = factory.Functions.DownloadIndexes.ReadDatasetIndex(File.ReadAllText(tempCacheIndex));
            var completedDatasetDir = factory.Functions.GetPathTo.CompletedDatasetDirectory(dataset);
            var tempCacheDatasetDir = factory.Functions.GetPathTo.TempCacheDatasetDirectory(dataset);
            MoveFiles(dataset, dataSubscription, tempCacheDatasetDir, completedDatasetDir, existingFiles);
            RemoveObsoleteFilesFromCompletedDatasetDir(dataset, dataSubscription);
            var completedDatasetIndex = factory.Functions.GetPathTo.CompletedDatasetIndexFilename(dataset, datasetTime);
            Directory.CreateDirectory(Path.GetDirectoryName(completedDatasetIndex));
            // Moving the index last means the completed index for this version appears only after
            // all files are in place and obsolete ones are removed.
            File.Move(tempCacheIndex, completedDatasetIndex);
        }

        /// <summary>
        /// Checks only that the file exists and that the old index lists the same MD5 as the new
        /// one. The file on disk is not hashed.
        /// </summary>
        private bool FileExistsAndIsCorrect(string baseDir, FileIndexFile fileInfo, ReadOnlyDictionary<string, FileIndexFile> existingFiles)
        {
            if (!File.Exists(Path.Combine(baseDir, fileInfo.Path)))
            {
                return false;
            }

            if (!existingFiles.ContainsKey(fileInfo.Path))
            {
                return false;
            }

            return existingFiles[fileInfo.Path].FileMd5Hash == fileInfo.FileMd5Hash;
        }

        /// <summary>
        /// Throws when relativePath resolves outside baseDir, for example through "..". The
        /// separator added to the prefix stops a sibling such as "set2" from matching a base of
        /// "set". The check ignores case. It returns the plain combination rather than the resolved
        /// full path.
        /// </summary>
        private static string CombineWithinDirectory(string baseDir, string relativePath)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new DatasetDownloaderException("File " + relativePath + " is outside the dataset directory");
            }

            return Path.Combine(baseDir, relativePath);
        }

        /// <summary>
        /// Unlike the overload above, this one hashes the file on disk.
        /// </summary>
        private bool FileExistsAndIsCorrect(string fullFileName, string fileMd5Hash)
        {
            if (!File.Exists(fullFileName))
            {
                return false;
            }

            return Md5.Check(fullFileName, fileMd5Hash);
        }

        private void MoveFiles(string dataset, DataSubscription leadingIndex, string sourceDir, string destinationDir, ReadOnlyDictionary<string, FileIndexFile> filesAlreadyInDestinationDir)
        {
            // All workers dequeue from this shared queue until it is empty, so each file is
            // handled by exactly one worker.
            var fileList = new ConcurrentQueue<FileIndexFile>(leadingIndex.Files.Files);
            var directoryCreationGuard = new object();
            var numOfFiles = fileList.Count;
            factory.ProgressReporter?.SetMessage($"Moving {numOfFiles} files for {DatasetFriendlyName.Convert(dataset)}");
            factory.ProgressReporter?.SetMessage("Moving files for " + DatasetFriendlyName.Convert(dataset));
            factory.ProgressReporter?.SetPercentageCompleted(0);
            InParallel(GlobalSettingsManager.GetSetting(s => s.MaxNumOfParallelTasksForDiskAccess), () =>
            {
                while (fileList.TryDequeue(out var fileEntry))
                {
                    OnPauseCancel();
                    var destinationFile = CombineWithinDirectory(destinationDir, fileEntry.Path);
                    // Files the old index already listed with the same hash stay where they are.
                    // Everything else must come from the temp cache with a matching MD5.
                    if (!FileExistsAndIsCorrect(destinationDir, fileEntry, filesAlreadyInDestinationDir))
                    {
                        var sourceFile = CombineWithinDirectory(sourceDir, fileEntry.Path);
                        if (FileExistsAndIsCorrect(sourceFile, fileEntry.FileMd5Hash))
                        {
                            if (File.Exists(destinationFile))
                            {
                                File.Delete(destinationFile);
                            }

                            // Directory creation is locked because several workers may create the
                            // same parent directory at once.
                            lock (directoryCreationGuard)
                            {
                                var destinationDirace = Path.GetDirectoryName(destinationFile);
                                if (!Directory.Exists(destinationDirace))
                                {
                                    Directory.CreateDirectory(destinationDirace);
                                }
                            }

                            File.Move(sourceFile, destinationFile);
                            var fi = new FileInfo(destinationFile);
                            if (fi.Attributes.HasFlag(FileAttributes.ReadOnly))
                            {
                                // Moved files lose the read-only flag, so later merges can delete
                                // or replace them.
                                fi.Attributes &= ~FileAttributes.ReadOnly;
                            }
                        }
                        else
                        {

                            // A source file with a wrong hash is moved to
                            // quarantine/<dataset>/<relative path> under the storage root before
                            // throwing. A file already there is replaced.
                            if (File.Exists(sourceFile))
                            {
                                //Quarantine the file
                                var quarantinedFile = CombineWithinDirectory(Path.Combine(Storage.IO.StorageRootPath, "quarantine", dataset), fileEntry.Path);
                                factory.ProgressReporter?.SetMessage($"about to throw DatasetDownloaderException because file '{sourceFile}' is incorrect (expected MD5={fileEntry.FileMd5Hash}) file wil be quarantined in {quarantinedFile}");
                                Directory.CreateDirectory(Path.GetDirectoryName(quarantinedFile));
                                if (File.Exists(quarantinedFile))
                                {
                                    File.Delete(quarantinedFile);
                                }

                                File.Move(sourceFile, quarantinedFile);
                                throw new DatasetDownloaderException("File " + fileEntry.Path + " is incorrect");
                            }
                            throw new DatasetDownloaderException("File " + fileEntry.Path + " is missing");
                        }
                    }

                    lock (progressGuard)
                    {
                        // Example: with 200 files and 50 still queued this reports 150 * 100 / 200
                        // = 75. With no files the loop body never runs, so there is no division by
                        // zero.
                        factory.ProgressReporter?.SetPercentageCompleted((numOfFiles - fileList.Count) * 100 / numOfFiles);
                    }
                }
            });
            factory.ProgressReporter?.SetPercentageCompleted(100);
        }

        private void RemoveObsoleteFilesFromCompletedDatasetDir(string dataset, DataSubscription dataSubscription)
        {
            // Every path listed in the new index is kept. Anything else in the completed directory
            // is queued for deletion unless it is hidden.
            var deleteList = BuildDeleteListForCompletedDatasetDir(dataset, ConvertToDictionary(dataSubscription.Files.Files));

            var numOfFiles = deleteList.Count;
            factory.ProgressReporter?.SetMessage($"Deleting {numOfFiles} obsolete files for {DatasetFriendlyName.Convert(dataset)}");
            factory.ProgressReporter?.SetPercentageCompleted(0);
            InParallel(GlobalSettingsManager.GetSetting(s => s.MaxNumOfParallelTasksForDiskAccess), () =>
            {
                while (deleteList.TryDequeue(out var fileName))
                {
                    OnPauseCancel();
                    File.Delete(fileName);

                    lock (progressGuard)
                    {
                        factory.ProgressReporter?.SetPercentageCompleted((numOfFiles - deleteList.Count) * 100 / numOfFiles);
                    }
                }
            });
            factory.ProgressReporter?.SetPercentageCompleted(100);
            var completedDatasetDir = factory.Functions.GetPathTo.CompletedDatasetDirectory(dataset);
            factory.ProgressReporter?.SetMessage("Removing empty directories for " + DatasetFriendlyName.Convert(dataset));
            RemoveEmptyDirs(completedDatasetDir);
        }

        private Dictionary<string, bool> ConvertToDictionary(List<FileIndexFile> files)
        {
            var dictionary = new Dictionary<string, bool>(files.Count);
            foreach (var fileIndexFile in files)
            {
                // A path listed twice in the index makes Add throw ArgumentException.
                dictionary.Add(fileIndexFile.Path, true);
            }

            return dictionary;
        }

        private ConcurrentQueue<string> BuildDeleteListForCompletedDatasetDir(string dataset, Dictionary<string, bool> filesWeNeedToHave)
        {
            factory.ProgressReporter?.SetMessage("Building delete list for " + DatasetFriendlyName.Convert(dataset));
            factory.ProgressReporter?.SetPercentageCompleted(0);
            var allFilesInDisk = new List<string>();
            var completedDatasetDir = factory.Functions.GetPathTo.CompletedDatasetDirectory(dataset);
            if (Directory.Exists(completedDatasetDir))
            {
                allFilesInDisk.AddRange(Directory.EnumerateFiles(completedDatasetDir, "*.*", SearchOption.AllDirectories));
            }

            var deleteList = new ConcurrentQueue<string>(); //long absolutePath
            var i = 0; //just for progress bar
            foreach (var foundFile in allFilesInDisk)
            {
                // Strips the "<completedDatasetDir>\" prefix to get a path relative to the dataset
                // directory. It matches a key only if the index uses the same separators and case.
                var p = foundFile.Replace($@"{completedDatasetDir}{Path.DirectorySeparatorChar}", string.Empty); // relative path
                if (!filesWeNeedToHave.ContainsKey(p))
                {
                    // Hidden files are never deleted, even when the index does not list them.
                    if (!new FileInfo(Path.Combine(completedDatasetDir, p)).Attributes.HasFlag(FileAttributes.Hidden))
                    {
                        deleteList.Enqueue(foundFile);
                    }
                }
                // Runs only inside the loop, so allFilesInDisk.Count is at least 1 here.
                factory.ProgressReporter?.SetPercentageCompleted(100 * (++i) / allFilesInDisk.Count);
                OnPauseCancel();
            }
            return deleteList;
        }

        /// <summary>
        /// Does nothing when a completed index exists or the completed directory is missing or
        /// empty. Otherwise it moves the whole completed directory into the temp cache, so the next
        /// Merge takes its source files from there.
        /// </summary>
        public void Recover(string dataset)
        {
            if (factory.Functions.GetPathTo.CompletedDatasetIndexFileExists(dataset))
            {
                return;
            }
            var completedDatasetDir = factory.Functions.GetPathTo.CompletedDatasetDirectory(dataset);
            var empty = !Directory.Exists(completedDatasetDir) ||
                        !Directory.EnumerateFiles(completedDatasetDir, "*.*", SearchOption.AllDirectories).Any();
            if (empty)
            {
                return;
            }

            factory.ProgressReporter?.SetMessage("Recovering from aborted merge of " + dataset);
            var tempCacheDatasetDir = factory.Functions.GetPathTo.TempCacheDatasetDirectory(dataset);
            factory.Functions.CopyDataset.Move(completedDatasetDir, tempCacheDatasetDir);
        }
    }


}
