/*
 * Copies or moves a dataset directory tree from a source root to a destination root, with several
 * workers taking files from one shared ConcurrentQueue. Each public method first fills that queue,
 * either from a given list of relative paths or from FileListBuilder walking the source tree. It
 * then prepares destination directories and hands one worker delegate to InParallel, sized by the
 * MaxNumOfParallelTasksForDiskAccess setting. Each worker calls OnPauseCancel after every file, so
 * pause and cancel take effect between files. Progress goes to factory.ProgressReporter under a
 * static lock. Whether an existing destination file is rewritten depends on a 300-second
 * last-write tolerance and a length comparison.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    /// <summary>
    /// Holds no per-call state of its own: queues, counters and directory sets are locals captured
    /// by each method's worker delegate.
    /// </summary>
    public class CopyDataset : FunBase, ICopyDataset
    {
        public CopyDataset(DatasetManagerFactory factory) : base(factory) { }

        /// <summary>
        /// Static, so directory creation and the record of created directories are serialized
        /// across all instances and worker threads.
        /// </summary>
        private static readonly object directoryCreationGuard = new object();
        /// <summary>
        /// Static lock that keeps each counter increment together with the percentage computed from
        /// it, so two workers cannot report from a half-updated count.
        /// </summary>
        private static readonly object progressGuard = new object();

        /// <summary>
        /// Paths are relative to both roots. Important S63 files are copied last and one at a time,
        /// after all other files. A destination directory that is not already known is created and,
        /// except for the important S63 files, the file copied without overwrite, so a file already
        /// there makes File.Copy throw.
        /// </summary>
        public void CopyUsingFileList(List<string> relativefilePathsToCopy, List<FileInfo> existingFiles, string sourceDirectory, string destinationRootDirectory)
        {
            factory.ProgressReporter?.SetMessage("Building file lists");
            var filesToDoFirst = new ConcurrentQueue<string>();
            var filesToDoLast = new ConcurrentQueue<string>();
            // Deeper paths are queued first: "a\b\c.000" has 3 segments and comes before "x.txt"
            // with 1. The leading separator is trimmed because Path.Combine returns its second
            // argument unchanged when that argument is rooted, which would drop the root
            // directory.
            foreach (var relativefilePath in relativefilePathsToCopy.OrderByDescending(f => f.Split(Path.DirectorySeparatorChar).Length))
            {
                // File names are upper-cased with the invariant culture, so "catalog.031" and
                // "CATALOG.031" both match an upper-cased entry.
                if (Constants.ImportantS63FilesUpperCased.Contains(Path.GetFileName(relativefilePath).ToUpperInvariant()))
                {
                    filesToDoLast.Enqueue(relativefilePath.TrimStart(Path.DirectorySeparatorChar));
                }
                else
                {
                    filesToDoFirst.Enqueue(relativefilePath.TrimStart(Path.DirectorySeparatorChar));
                }
            }
            // Seeds the known directories from the existing destination listing. All values are
            // true, so Distinct removes repeated directories, and the ConcurrentDictionary
            // constructor would otherwise throw ArgumentException on a repeated key. Keys match by
            // exact ordinal text, so a directory spelled with different case counts as unknown.
            var existingDirectories = new ConcurrentDictionary<string, bool>(existingFiles.Select(f => new KeyValuePair<string, bool>(f.DirectoryName, true)).Distinct());
            factory.ProgressReporter?.SetMessage($"Copying {relativefilePathsToCopy.Count} files");
            factory.ProgressReporter?.SetMessage("Copying files");
            factory.ProgressReporter?.SetPercentageCompleted(0);
            // Shared by every worker and the final sequential loop, and only changed under
            // progressGuard.
            int doneCount = 0;
            int createdDirCount = 0;
            // Every worker runs this same loop and dequeues until the queue is empty, so each path
            // is taken by exactly one worker.
            var action = (Action) delegate
            {
                while (filesToDoFirst.TryDequeue(out var relativefilePath))
                {
                    var sourceFileFullPath = Path.Combine(sourceDirectory, relativefilePath);
                    var destinationFileFullPath = Path.Combine(destinationRootDirectory, relativefilePath);
                    var directoryName = Path.GetDirectoryName(destinationFileFullPath);
                    // For a known directory the existing listing decides whether to overwrite. An
                    // unknown directory is created first, and its file is then copied without
                    // overwrite.
                    if (existingDirectories.ContainsKey(directoryName))
                    {
                        if (NeedToCopy(existingFiles, sourceFileFullPath, destinationFileFullPath))
                        {
                            File.Copy(sourceFileFullPath, destinationFileFullPath, true);
                        }
                    }
                    else
                    {
                        // Directory.CreateDirectory does nothing if the directory already exists,
                        // so two workers reaching the same new directory both succeed.
                        lock (directoryCreationGuard)
                        {
                            Directory.CreateDirectory(directoryName);
                            existingDirectories[directoryName] = true;
                        }
                        File.Copy(sourceFileFullPath, destinationFileFullPath);
                    }
                    lock (progressGuard)
                    {
                        doneCount++;
                        // Integer percentage: 7 of 20 files gives 100*7/20 = 35. The loop body
                        // only runs when the list is non-empty, so the divisor is never zero here.
                        factory.ProgressReporter?.SetPercentageCompleted(100*doneCount/relativefilePathsToCopy.Count);
                    }
                    OnPauseCancel();
                }
            };

            // The important S63 files are handled below on the calling thread, one at a time,
            // after this call returns.
            InParallel(GlobalSettingsManager.GetSetting(s => s.MaxNumOfParallelTasksForDiskAccess), action);
            // Unlike the parallel loop, this always overwrites, even when the directory was
            // already known. TryAdd leaves an existing entry as it is.
            while (filesToDoLast.TryDequeue(out string relativefilePath))
            {
                var sourceFileFullPath = Path.Combine(sourceDirectory, relativefilePath);
                var destinationFileFullPath = Path.Combine(destinationRootDirectory, relativefilePath);
                var directoryName = Path.GetDirectoryName(destinationFileFullPath);
                if (!existingDirectories.ContainsKey(directoryName))
                {
                    lock (directoryCreationGuard)
                    {
                        Directory.CreateDirectory(directoryName);
                        existingDirectories.TryAdd(directoryName, true);
                    }
                }
                File.Copy(sourceFileFullPath, destinationFileFullPath, true);
                lock (progressGuard)
                {
                    doneCount++;
                    factory.ProgressReporter?.SetPercentageCompleted(100 * doneCount / relativefilePathsToCopy.Count);
                }
            }
            factory.ProgressReporter?.SetMessage($"Created {createdDirCount} directories");
        }

        /// <summary>
        /// Returns true when the destination is absent from the listing. Otherwise it compares a
        /// fresh FileInfo of the source with the listed FileInfo of the destination. The
        /// destination is not re-read from disk, and Single throws if the listing holds two entries
        /// with the same full name.
        /// </summary>
        private bool NeedToCopy(List<FileInfo> existingFiles, string fullFileName, string destinationFullName)
        {
            if (!existingFiles.Exists(f => f.FullName == destinationFullName))
            {
                return true;
            }

            var updated = new FileInfo(fullFileName);
            var current = existingFiles.Single(f => f.FullName == destinationFullName);
            // Copies when the write times are more than 300 s apart in either direction, or when
            // the lengths differ. For example, equal sizes and 200 s apart gives false; equal
            // sizes and 400 s apart gives true; the same time with different sizes gives true.
            return ((Math.Abs((current.LastWriteTimeUtc - updated.LastWriteTimeUtc).TotalSeconds) > 300) ||
                   !(updated.Length == current.Length));
        }

        /// <summary>
        /// Mirrors a whole source tree. The copyStrategy passed in decides, file by file, whether
        /// an existing destination file is replaced.
        /// </summary>
        public void Copy(string sourceDirectory, string destinationDirectory, CopyStrategy copyStrategy)
        {
            ConcurrentQueue<string> filesToCopy;
            factory.ProgressReporter?.SetMessage("Building file list");
            // Passing null as the list of last names makes Build put every file in the first
            // queue, so the second queue should always be empty.
            factory.Functions.FileListBuilder.Build(sourceDirectory, null, out filesToCopy, out var filesToDoLast);
            if (filesToDoLast.Count > 0)
            {
                throw new Exception("internal error; filesToDoLast");
            }
            factory.ProgressReporter?.SetMessage($"Creating directories");
            var lastdir = string.Empty;
            // Creates all directories in one sequential pass before copying starts, so workers
            // never race to create them. lastdir skips the Directory.Exists check when consecutive
            // files share a directory.
            foreach (var fullName in filesToCopy.Union(filesToDoLast))
            {
                var relativePath = fullName.Replace(sourceDirectory, string.Empty).TrimStart(Path.DirectorySeparatorChar);
                var dir = Path.GetDirectoryName(Path.Combine(destinationDirectory, relativePath));
                if ((lastdir != dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                lastdir = dir;
                OnPauseCancel();
            }
            // Captured before any worker dequeues, and used as the fixed divisor for progress.
            var totalFileCount = filesToCopy.Count;
            factory.ProgressReporter?.SetMessage($"Copying {totalFileCount} files");
            factory.ProgressReporter?.SetMessage($"Copying files");
            factory.ProgressReporter?.SetPercentageCompleted(0);
            var action = (Action) delegate
            {
                while (filesToCopy.TryDequeue(out string fullfilename))
                {
                    var relativePath = fullfilename.Replace(sourceDirectory, string.Empty).TrimStart(Path.DirectorySeparatorChar);
                    var destinationFile = Path.Combine(destinationDirectory, relativePath);
                    CopyFile(copyStrategy, fullfilename, destinationFile);
                    lock (progressGuard)
                    {
                        // Progress is computed from the items left in the queue: with 100 files
                        // and 40 left, (100-40)*100/100 = 60. Because other workers may have
                        // dequeued as well, this counts started files rather than finished ones.
                        factory.ProgressReporter?.SetPercentageCompleted((totalFileCount - filesToCopy.Count)*100/totalFileCount);
                    }
                    OnPauseCancel();
                }
            };
            InParallel(GlobalSettingsManager.GetSetting(s => s.MaxNumOfParallelTasksForDiskAccess), action);
            // Sets 100 explicitly, since the last report from a worker can be below 100.
            factory.ProgressReporter?.SetPercentageCompleted(100);
        }

        /// <summary>
        /// Follows the same steps as Copy, but moves each file, so the source tree is emptied of
        /// files while its directories remain.
        /// </summary>
        public void Move(string sourceDirectory, string destinationDirectory)
        {
            ConcurrentQueue<string> fullNamesOfFilesToMove;
            factory.ProgressReporter?.SetMessage("Building list of files to move");
            factory.Functions.FileListBuilder.Build(sourceDirectory, null, out fullNamesOfFilesToMove, out var filesToDoLast);
            if (filesToDoLast.Count > 0)
            {
                throw new Exception("internal error; filesToDoLast");
            }
            factory.ProgressReporter?.SetMessage($"Creating directories");
            var lastdir = string.Empty;
            foreach (var fullName in fullNamesOfFilesToMove.Union(filesToDoLast))
            {
                var relativePath = fullName.Replace(sourceDirectory, string.Empty).TrimStart(Path.DirectorySeparatorChar);
                var dir = Path.GetDirectoryName(Path.Combine(destinationDirectory, relativePath));
                if ((lastdir != dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                lastdir = dir;
                OnPauseCancel();
            }
            var totalFileCount = fullNamesOfFilesToMove.Count;
            factory.ProgressReporter?.SetMessage($"Moving {totalFileCount} files");
            factory.ProgressReporter?.SetMessage($"Moving files");
            factory.ProgressReporter?.SetPercentageCompleted(0);
            var action = (Action) delegate
            {
                while (fullNamesOfFilesToMove.TryDequeue(out string fullfilename))
                {
                    var relativePath = fullfilename.Replace(sourceDirectory, string.Empty).TrimStart(Path.DirectorySeparatorChar);
                    var destinationFile = Path.Combine(destinationDirectory, relativePath);
                    // File.Move throws when the destination exists, so an existing destination is
                    // deleted first, which makes a move act as an overwrite.
                    if (File.Exists(destinationFile))
                    {
                        File.Delete(destinationFile);
                    }
                    File.Move(fullfilename, destinationFile);
                    lock (progressGuard)
                    {
                        factory.ProgressReporter?.SetPercentageCompleted((totalFileCount - fullNamesOfFilesToMove.Count) * 100 / totalFileCount);
                    }
                    OnPauseCancel();
                }
            };
            InParallel(GlobalSettingsManager.GetSetting(s => s.MaxNumOfParallelTasksForDiskAccess), action);
            factory.ProgressReporter?.SetPercentageCompleted(100);
        }

        /// <summary>
        /// AllFiles always copies. DifferentFiles copies when the destination is missing or differs
        /// by time or size. OnlyNewOrNewerFiles copies only when the source is newer. Any other
        /// value copies nothing.
        /// </summary>
        private static void CopyFile(CopyStrategy copyStrategy, string fullFileName, string destinationFullName)
        {
            switch (copyStrategy)
            {
                case CopyStrategy.AllFiles:
                    CopyFile(fullFileName, destinationFullName);
                    return;
                case CopyStrategy.DifferentFiles:
                    if (!File.Exists(destinationFullName))
                    {
                        CopyFile(fullFileName, destinationFullName);
                        return;
                    }
                    if (FileIsNotEqual(fullFileName, destinationFullName))
                    {
                        CopyFile(fullFileName, destinationFullName);
                        return;
                    }
                    return;
                case CopyStrategy.OnlyNewOrNewerFiles:
                    // A missing destination still passes this check: FileInfo reports a last write
                    // time in the year 1601 for a file that does not exist, so the source is far
                    // newer.
                    if (FileIsNewer(fullFileName, destinationFullName))
                    {
                        CopyFile(fullFileName, destinationFullName);
                    }
                    break;
            }
        }

        /// <summary>
        /// Always overwrites. File.Copy carries the source's ReadOnly attribute over to the copy;
        /// clearing it lets a later overwrite or delete of that destination succeed.
        /// </summary>
        private static void CopyFile(string fullFileName, string destinationFullName)
        {
            File.Copy(fullFileName, destinationFullName, true);
            var destinationFileInfo = new FileInfo(destinationFullName);
            if (destinationFileInfo.Attributes.HasFlag(FileAttributes.ReadOnly))
            {
                destinationFileInfo.Attributes &= ~FileAttributes.ReadOnly;
            }
        }

        private static bool FileIsNotEqual(string fullFileName, string destinationFullName)
        {
            var source = new FileInfo(fullFileName);
            var destination = new FileInfo(destinationFullName);
            // Symmetric test: differs when the times are more than 300 s apart either way, or when
            // the sizes differ.
            return ((Math.Abs((destination.LastWriteTimeUtc - source.LastWriteTimeUtc).TotalSeconds) > 300) || !(source.Length == destination.Length));
        }

        private static bool FileIsNewer(string fullFileName, string destinationFullName)
        {
            var source = new FileInfo(fullFileName);
            var destination = new FileInfo(destinationFullName);
            // One-sided test: the source must be more than 300 s newer. With the destination
            // written at 10:00, a source from 10:06 (360 s) copies; sources from 10:04, or older
            // than the destination, do not.
            return ((source.LastWriteTimeUtc - destination.LastWriteTimeUtc).TotalSeconds > 300);
        }
    }
}
