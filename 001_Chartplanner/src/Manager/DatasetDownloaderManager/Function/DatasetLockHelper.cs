/*
 * Coordinates download, import, merge, export and recover across processes, using lock files in
 * one directory. A lock is held by keeping its file open with FileShare.None and is released when
 * the stream closes. Download and import take only the temp-cache lock. Merge and recover take the
 * temp-cache lock and then the completed-dataset exclusive lock. Export takes a shared lock: a
 * file with a unique name that exclusive lockers detect by failing to delete it. The shared locker
 * in turn deletes a leftover exclusive file and fails only if that file is still held open.
 * Failures surface as DatasetLockException.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class DatasetLockHelper : IDatasetLockHelper
    {
        private readonly string _lockPath;

        public DatasetLockHelper(string lockPath)
        {
            // Creating the directory first means the FileStream lock constructors never fail
            // because the folder is missing.
            Directory.CreateDirectory(lockPath);
            _lockPath = lockPath;
        }

        public void DoDownloadWithProperLocks(string datasetName, Action download)
        {
            using (new ExclusiveLockOnTempCacheOfDataset(_lockPath, datasetName))
            {
                download();
            }
        }

        public void DoImportWithProperLocks(string datasetName, Action import)
        {
            using (new ExclusiveLockOnTempCacheOfDataset(_lockPath, datasetName))
            {
                import();
            }
        }

        public void DoMergeWithProperLocks(string datasetName, Action merge)
        {
            // Nested using blocks mean that if the completed lock throws, the temp-cache lock is
            // still released. Locks are released in reverse order.
            using (new ExclusiveLockOnTempCacheOfDataset(_lockPath, datasetName))
            using (new ExclusiveLockOnCompletedDataset(_lockPath, datasetName))
            {
                merge();
            }
        }

        public void DoExportWithProperLocks(string datasetName, Action export)
        {
            // Each export gets its own uniquely named lock file, so several exports can run at
            // once while excluding merges.
            using (new SharedLockOnCompletedDataset(_lockPath, datasetName))
            {
                export();
            }
        }

        public void DoRecoverWithProperLocks(string datasetName, Action recover)
        {
            // Recovery changes the completed dataset, so it needs the same two locks as a merge.
            DoMergeWithProperLocks(datasetName, recover);
        }
    }

    /// <summary>
    /// Holds the completed dataset for writing. Its file is left on disk after release; a later
    /// shared locker deletes it.
    /// </summary>
    internal class ExclusiveLockOnCompletedDataset : IDisposable
    {
        private readonly FileStream fileStream;

        public ExclusiveLockOnCompletedDataset(string lockDirectory, string datasetName)
        {
            try
            {
                var fullLockName = Path.Combine(lockDirectory, $"lock.completed.exclusive.{datasetName}.txt");
                // OpenOrCreate with FileShare.None makes a second opener fail with an IOException,
                // which is rethrown as DatasetLockException.
                fileStream = new FileStream(fullLockName,FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (Exception)
            {
                throw new DatasetLockException("Cannot get (exclusive) access to the completed " + datasetName + " dataset.");
            }

            var sharedLocks = "lock.completed.shared." + datasetName + ".*.txt"; // note the * 
            // A shared lock file that can be deleted has no live holder and is removed as a side
            // effect. One that cannot be deleted is held open by an exporter. Any stops at the
            // first held file, so only stale files before it are removed.
            var atLeastOneSharedLockExists = Directory.EnumerateFiles(lockDirectory, sharedLocks).Any(f => !CanDelete(f));
            if (atLeastOneSharedLockExists)
            {
                // The constructor is throwing, so Dispose will never run and the stream must be
                // closed here.
                ReleaseLock();
                throw new DatasetLockException("Cannot get (exclusive) access to the completed " + datasetName + " dataset because shared locks exist.");
            }
        }

        private bool CanDelete(string fullFileName)
        {
            try
            {
                File.Delete(fullFileName);
                return true;
            }
            catch { return false; }
        }

        private void ReleaseLock()
        {
            fileStream.Close();
            fileStream.Dispose();
        }

        public void Dispose()
        {
            ReleaseLock();
        }
    }

    /// <summary>
    /// Per-export lock. It creates a unique file, then clears or checks the exclusive file.
    /// </summary>
    internal class SharedLockOnCompletedDataset : IDisposable
    {
        private readonly string lockFileName;
        private readonly FileStream fileStream;

        public SharedLockOnCompletedDataset(string lockDirectory, string datasetName)
        {
            // The GUID in the name gives each shared lock its own file, matching the wildcard that
            // exclusive lockers scan for.
            lockFileName = Path.Combine(lockDirectory, $"lock.completed.shared.{datasetName}.{Guid.NewGuid()}.txt");
            fileStream = new FileStream(lockFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);

            // Delete dataset lock in case downloader crashed when it tried to
            // delete it at unlock. We'd rather risk a race here than block
            // export until downloader is restarted.
            var exclusiveLockFile = Path.Combine(lockDirectory, "lock.completed.exclusive." + datasetName + ".txt");
            if (File.Exists(exclusiveLockFile))
            {
                try
                {
                    File.Delete(exclusiveLockFile);
                }
                catch (IOException)
                {
                    // Apparently the exclusive lock protects a process currently using the
                    // dataset, most likely the downloader.
                    ReleaseLock();
                    throw new DatasetLockException($"Cannot get (shared) access to the completed {datasetName} dataset.");
                }
            }
        }

        public void Dispose()
        {
            ReleaseLock();
        }

        private void ReleaseLock()
        {
            fileStream.Close();
            fileStream.Dispose();
            // Deleting the file on release keeps later exclusive lockers from counting this
            // export.
            File.Delete(lockFileName);
        }
    }

    /// <summary>
    /// Serialises access to a dataset's temporary cache. Its file is never deleted, and it does not
    /// interact with the shared locks.
    /// </summary>
    internal class ExclusiveLockOnTempCacheOfDataset : IDisposable
    {
        private readonly FileStream fileStream;

        public ExclusiveLockOnTempCacheOfDataset(string lockDirectory, string datasetName)
        {
            try
            {
                var fullLockName = Path.Combine(lockDirectory, $"lock.tempcache.exclusive.{datasetName}.txt");
                fileStream = new FileStream(fullLockName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (Exception)
            {
                throw new DatasetLockException("Cannot get (exclusive) access to the temporary cache for the " + datasetName + " dataset.");
            }
        }

        public void Dispose()
        {
            fileStream.Close();
            fileStream.Dispose();
        }

    }

    /// <summary>
    /// Thrown when a lock file cannot be opened or deleted as needed, so callers can treat it as a
    /// busy dataset.
    /// </summary>
    [Serializable]
    internal class DatasetLockException : Exception
    {
        public DatasetLockException()
        {
        }

        public DatasetLockException(string message) : base(message)
        {
        }

        public DatasetLockException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DatasetLockException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    internal class DownloadLargeDatasetsNotAllowedException : Exception
    {
        public DownloadLargeDatasetsNotAllowedException()
        {
        }

        public DownloadLargeDatasetsNotAllowedException(string message) : base(message)
        {
        }

        public DownloadLargeDatasetsNotAllowedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DownloadLargeDatasetsNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
