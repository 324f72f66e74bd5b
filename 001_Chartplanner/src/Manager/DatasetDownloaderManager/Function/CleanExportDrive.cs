/*
 * Prepares an export target before a dataset is copied onto it. Clean first deletes the S-63
 * control files named in Constants, then deletes every other file whose path relative to the
 * target is not in the keep list. Files are spread over several parallel workers that drain a
 * shared ConcurrentQueue and report progress under a lock. Hidden files and anything under System
 * Volume Information are never deleted. The existing-file list comes from GetExistingFiles, which
 * callers read before calling Clean.
 */
using Chartplanner.Manager.Settings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class CleanExportDrive : FunBase, ICleanExportDrive
    {
        /// <summary>
        /// Static, so it serialises progress updates across all instances and workers.
        /// </summary>
        private static readonly object progressGuard = new object();

        public CleanExportDrive(DatasetManagerFactory factory) : base(factory) { }

        public void Clean(string directoryToClean, List<string> fullNamesOfExistingFiles, List<string> filesThatShouldRemain)
        {
            // Control files go first, even when they appear in filesThatShouldRemain, so a
            // half-written target has no control files until the copy puts them back.
            EnsureAnEcdisCannotUseTheData(fullNamesOfExistingFiles);
            RemoveObsoleteFiles(directoryToClean, fullNamesOfExistingFiles, filesThatShouldRemain);
        }

        public List<FileInfo> GetExistingFiles(string directoryToClean)
        {
            factory.ProgressReporter?.SetMessage($"Examining existing files in {directoryToClean}");
            return new DirectoryInfo(directoryToClean).GetFiles("*.*", SearchOption.AllDirectories).ToList();
        }

        private void EnsureAnEcdisCannotUseTheData(List<string> fullNamesOfExistingFiles)
        {
            fullNamesOfExistingFiles.ForEach(f =>
            {
                if (Constants.ImportantS63FilesUpperCased.Contains(Path.GetFileName(f).ToUpperInvariant()))
                {
                    File.Delete(f);
                }
            });
        }

        private void RemoveObsoleteFiles(string directoryToClean, List<string> fullNamesOfExistingFiles, List<string> filesThatShouldRemain)
        {
            // A trailing backslash makes the Replace below yield paths without a leading
            // separator; for example, E:\ENC_ROOT\A.000 becomes ENC_ROOT\A.000 to match the keep
            // list.
            if (!directoryToClean.EndsWith(@"\"))
            {
                directoryToClean += @"\";
            }

            factory.ProgressReporter?.SetMessage($"Removing files from {directoryToClean}");
            factory.ProgressReporter?.SetPercentageCompleted(0);

            // The default string comparer is case-sensitive, so a file whose path differs from the
            // keep list only in letter case is deleted.
            var shouldRemain = new HashSet<string>(filesThatShouldRemain);
            var filesToConsider = new ConcurrentQueue<string>();
            fullNamesOfExistingFiles.ForEach(f => filesToConsider.Enqueue(f));

            var numOfFilesToConsider = filesToConsider.Count;

            // The number of workers comes from the global disk-access setting.
            int numberOfParallelTasks = GlobalSettingsManager.GetSetting((GlobalSettings s) => s.MaxNumOfParallelTasksForDiskAccess);

            InParallel(numberOfParallelTasks, () =>
            {
                while (filesToConsider.TryDequeue(out var fileToConsider))
                {
                    var isHidden = new FileInfo(fileToConsider).Attributes.HasFlag(FileAttributes.Hidden);
                    var isSystem = fileToConsider.IndexOf(@":\system volume information", StringComparison.InvariantCultureIgnoreCase) >= 0;
                    var relativeName = fileToConsider.Replace(directoryToClean, "");
                    if (!isSystem && !isHidden && !shouldRemain.Contains(relativeName))
                    {
                        File.Delete(fileToConsider);
                    }

                    // Progress counts items already dequeued; for example, with 10 files and 4
                    // still queued it reports (10 - 4) * 100 / 10 = 60, even if some dequeued
                    // files are still being handled.
                    lock (progressGuard)
                    {
                        factory.ProgressReporter?.SetPercentageCompleted((numOfFilesToConsider - filesToConsider.Count) * 100 / numOfFilesToConsider);
                    }
                    OnPauseCancel();
                }
            });
        }
    }
}
