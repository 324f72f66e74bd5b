/*
 * Shared base for dataset functions; each subclass holds the DatasetManagerFactory and uses its
 * pause token, cancellation token, progress reporter and URL builder. OnPauseCancel is the
 * checkpoint: it blocks while paused and then throws if cancellation was requested. The
 * constructor and the per-item loops call it, so pause and cancel take effect between items.
 * InParallel starts one worker action several times at once, so workers must share their work
 * through a thread-safe collection. CreateMissingDirs builds the directories a file list needs,
 * and RemoveEmptyDirs prunes empty ones after an export.
 */
using Chartplanner.Manager.DatasetDownloaderManager.Function;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    public abstract class FunBase
    {
        protected readonly DatasetManagerFactory factory;

        protected FunBase(DatasetManagerFactory factory)
        {
            this.factory = factory;
            // Constructing any subclass blocks while a pause is active and throws if the operation
            // is already cancelled.
            OnPauseCancel();
        }

        protected void OnPauseCancel()
        {
            // If cancellation is requested during the pause, Wait throws
            // OperationCanceledException. The next line covers a cancel that arrives after the
            // pause ends.
            factory.PauseToken.WaitWhilePausedAsync().Wait(factory.CancellationToken);
            factory.CancellationToken.ThrowIfCancellationRequested();
        }

        protected Uri UriIndex(string dataset)
        {
            return factory.Functions.UrlBuilder.Get(UrlType.IndexList, dataset);
        }

        protected Uri UriFile(string file)
        {
            return factory.Functions.UrlBuilder.Get(UrlType.File, file);
        }

        protected void InParallel(int numberOfParallelActions, Action action)
        {
            // Runs the same delegate numberOfParallelActions times in parallel. A count of zero
            // runs nothing, and a negative count makes Enumerable.Repeat throw.
            Parallel.Invoke(new ParallelOptions { CancellationToken = factory.CancellationToken },
                Enumerable.Repeat(action, numberOfParallelActions).ToArray());
        }

        protected void CreateMissingDirs(ConcurrentQueue<FileIndexFile> files, string baseDir)
        {
            factory.ProgressReporter?.SetMessage("Creating directories");
            factory.ProgressReporter?.SetPercentageCompleted(0);
            var previousDirName = string.Empty;
            int numOfFilesProcessed = 0;
            foreach (var file in files)
            {
                var thisDirName = Path.GetDirectoryName(Path.Combine(baseDir, file.Path));
                // Comparing with the previous directory skips the Exists check when consecutive
                // files share a folder, so a queue grouped by directory does fewer disk checks.
                if (previousDirName != thisDirName && !Directory.Exists(thisDirName))
                {
                    Directory.CreateDirectory(thisDirName);
                }

                previousDirName = thisDirName;

                numOfFilesProcessed += 1;
                // Multiplies before dividing in integer math; for example, 3 of 8 files gives 300
                // / 8 = 37. An empty queue never reaches this division.
                factory.ProgressReporter?.SetPercentageCompleted(100 * numOfFilesProcessed / files.Count);
                OnPauseCancel();
            }
        }

        public void RemoveEmptyDirs(string dirpath)
        {
            foreach (var directory in Directory.EnumerateDirectories(dirpath))
            {
                RemoveEmptyDirs(directory);
            }
            // Children are pruned first, so a parent left empty by that pruning is removed as
            // well. This includes dirpath itself, unless it is a drive root such as E:\.
            if (!Directory.EnumerateFiles(dirpath).Any() && !Directory.EnumerateDirectories(dirpath).Any() &&
                dirpath != Path.GetPathRoot(dirpath))
            {
                Directory.Delete(dirpath);
            }
        }
    }
}
