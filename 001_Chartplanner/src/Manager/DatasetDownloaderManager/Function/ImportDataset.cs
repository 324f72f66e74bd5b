/*
 * Imports a dataset into the temp cache from a directory, under the dataset locks that
 * DatasetLockHelper takes, then installs its ENCs when the viewer library is licensed.
 */
using System;
using System.IO;
using Chartplanner.EncViewer;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class ImportDataset : FunBase, IImportDataset
    {
        public ImportDataset(DatasetManagerFactory factory) : base(factory) { }

        public void ImportFromDirectory(string sourceDirectory)
        {
            if (string.IsNullOrEmpty(sourceDirectory))
            {
                throw new ArgumentException("sourceDirectory");
            }
            // The dataset id comes from the source directory through a helper, and selects both
            // the lock and the target cache directory.
            var dataset = factory.Functions.GetDatasetIdFromDirectory.Get(sourceDirectory);
            factory.Functions.DatasetLockHelper.DoImportWithProperLocks(dataset, delegate
            {
                var cachedTempDateSetDirectory = factory.Functions.GetPathTo.TempCacheDatasetDirectory(dataset);
                // AllFiles overwrites every file present in the source.
                factory.Functions.CopyDataset.Copy(sourceDirectory, cachedTempDateSetDirectory, CopyStrategy.AllFiles);
            });
            // Runs after DoImportWithProperLocks returns, outside the import delegate.
            InstallEncsIfNeeded(dataset);
        }

        public void ImportFromEnc4SatCache(string enc4SatDvdCacheDir)
        {
            if (string.IsNullOrEmpty(enc4SatDvdCacheDir) || !Directory.Exists(enc4SatDvdCacheDir))
            {
                throw new ArgumentException("enc4SatDvdCacheDir");
            }
            // Here the dataset id is simply the last segment of the cache directory path.
            var dataset = Path.GetFileName(enc4SatDvdCacheDir);
            factory.Functions.DatasetLockHelper.DoImportWithProperLocks(dataset, delegate
            {
                var cachedTempDateSetDirectory = factory.Functions.GetPathTo.TempCacheDatasetDirectory(dataset);
                // Only files more than 300 s newer than the cached copy, or not yet cached, are
                // copied.
                factory.Functions.CopyDataset.Copy(enc4SatDvdCacheDir, cachedTempDateSetDirectory, CopyStrategy.OnlyNewOrNewerFiles);
            });
            InstallEncsIfNeeded(dataset);
        }

        private void InstallEncsIfNeeded(string dataset)
        {
            //Only install ENCs when user is allowed to use the functionality
            if (EncViewerLibrary.HasValidLicense())
            {
                var sencManager = EncViewerLibrary.GetSencManager();
                sencManager.InstallEncs(dataset, factory);
            }
        }

    }
}
