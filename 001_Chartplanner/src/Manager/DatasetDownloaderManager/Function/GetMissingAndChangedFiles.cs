using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Chartplanner.Helper.Net.Md5;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class GetMissingAndChangedFiles : FunBase, IGetMissingAndChangedFiles
    {
        private static readonly object progressGuard = new object();

        public GetMissingAndChangedFiles(DatasetManagerFactory factory) : base(factory)
        {
        }


        /// <summary>
        /// Empties filesWeNeedToHave. Because workers run in parallel, the returned queue need not
        /// follow the input order.
        /// </summary>
        public ConcurrentQueue<FileIndexFile> Get(string dataset,
            ConcurrentQueue<FileIndexFile> filesWeNeedToHave,
            out decimal MissingAndChangedMegabytes)
        {
            /*
                A file needs to be downloaded when:

                1) it is not in the completed dir with the same md5 sum as in the completed index, and
                2) it is not in the temp cache with a matching md5 sum
                */
            factory.ProgressReporter?.SetMessage("Building download list for " + DatasetFriendlyName.Convert(dataset));
            factory.ProgressReporter?.SetPercentageCompleted(0);

            // filesToDownload will contain the files that needs to be downloaded for rebuilding the dataset.
            // Intentionally use thread-safe ConcurrentQueue, which we will use in InParallel further down the pipe.
            var filesToDownload = new ConcurrentQueue<FileIndexFile>();

            var datasetDirectory = factory.Functions.GetPathTo.CompletedDatasetDirectory(dataset);

            var tempCacheDirectory = factory.Functions.GetPathTo.TempCacheDatasetDirectory(dataset);

            // Byte accumulators are Interlocked
            long byteSizeOfMissingAndChangedFiles = 0;

            var numOfFiles = filesWeNeedToHave.Count;

            // Read once and shared by all workers. Nothing writes to it.
            var directoryOfCompletedDir = ReadDirectoryOfPreviouslyCompletedDir(dataset);

            // Often we are disk bound because we need to compute md5 of a large file.
            // This algorithm is not CPU intensive. 
            // Therefore no reason to check how many cpu cores available.
            var maxNumOfParallelTasksForDiskAccess =
                GlobalSettingsManager.GetSetting(s => s.MaxNumOfParallelTasksForDiskAccess);

            InParallel(maxNumOfParallelTasksForDiskAccess, () =>
            {
                while (true)
                {
                    FileIndexFile fileIndexFile;
                    if (!filesWeNeedToHave.TryDequeue(out fileIndexFile))
                        break;

                    OnPauseCancel();
                    // The completed-directory check only compares index hashes. The MD5 of the
                    // temp cache file is computed only when that check fails.
                    if (!FileExistsAndIsCorrect(datasetDirectory, fileIndexFile, directoryOfCompletedDir) &&
                        !FileExistsAndIsCorrect(Path.Combine(tempCacheDirectory, fileIndexFile.Path),
                            fileIndexFile.FileMd5Hash))
                    {
                        // Several workers add at the same time, hence Interlocked.
                        Interlocked.Add(ref byteSizeOfMissingAndChangedFiles, fileIndexFile.FileSize);
                        filesToDownload.Enqueue(fileIndexFile);
                    }
                    lock (progressGuard)
                    {
                        // With zero files no worker enters the loop, so the division never runs.
                        // For example, 1000 files with 250 left gives 75%.
                        factory.ProgressReporter?.SetPercentageCompleted(((numOfFiles - filesWeNeedToHave.Count)*100)/numOfFiles);
                    }
                }
            });

            // Rounded up, so 1,572,864 bytes (1.5 MB) reports 2 MB, and any non-zero total reports
            // at least 1 MB.
            MissingAndChangedMegabytes =
                Math.Ceiling(byteSizeOfMissingAndChangedFiles/1024M/1024M); // convert from bytes to megabytes

            factory.ProgressReporter?.SetMessage("Download list for " + DatasetFriendlyName.Convert(dataset) + " is ready");
            return filesToDownload;
        }

        /// <summary>
        ///     returns empty dict when dataset is not installed.
        /// </summary>
        private ReadOnlyDictionary<string, FileIndexFile> ReadDirectoryOfPreviouslyCompletedDir(string dataset)
        {
            if (!factory.Functions.GetPathTo.CompletedDatasetIndexFileExists(dataset))
                return new ReadOnlyDictionary<string, FileIndexFile>(
                    new Dictionary<string, FileIndexFile>());

            var file = factory.Functions.GetPathTo.CompletedDatasetIndexFilename(dataset);
            var json = File.ReadAllText(file);
            var content = factory.Functions.DownloadIndexes.ReadDatasetIndex(json);

            // ToDictionary throws if the completed index lists the same path twice.
            return
                new ReadOnlyDictionary<string, FileIndexFile>(content.Files.Files.ToDictionary(
                    f => f.Path, f => f));
        }

        /// <summary>
        ///     Test existence and that the completed index holds the same md5 sum for the file
        /// </summary>
        private bool FileExistsAndIsCorrect(string baseDir, FileIndexFile fileInfo,
            ReadOnlyDictionary<string, FileIndexFile> filesAlreadyInCompletedDir)
        {
            // existence
            if (!File.Exists(Path.Combine(baseDir, fileInfo.Path)))
                return false;

            // content according to index in completed dir, this file has been used to generate the dataset earlier

            if (!filesAlreadyInCompletedDir.ContainsKey(fileInfo.Path))
                return false;

            // Trusts the hash in the completed index instead of hashing the file on disk. The
            // strings must match exactly, including case.
            return filesAlreadyInCompletedDir[fileInfo.Path].FileMd5Hash == fileInfo.FileMd5Hash;
        }


        /// <summary>
        ///     Test existence and that the md5 sum of the file matches
        /// </summary>
        private bool FileExistsAndIsCorrect(string fullFileName, string fileMd5Hash)
        {
            // The MD5 is only computed when the file exists.
            return File.Exists(fullFileName) && Md5.Check(fullFileName, fileMd5Hash);
        }
    }
}
