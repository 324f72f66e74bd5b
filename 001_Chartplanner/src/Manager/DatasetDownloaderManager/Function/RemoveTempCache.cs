/*
 * Deletes a dataset's temp cache directory and everything in it. A missing directory is left alone
 * without error.
 */
using System.IO;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class RemoveTempCache : FunBase, IRemoveTempCache
    {
        public RemoveTempCache(DatasetManagerFactory factory) : base(factory)
        {
        }

        public void Remove(string dataset)
        {
            factory.ProgressReporter?.SetMessage("Removing cache for " + DatasetFriendlyName.Convert(dataset));
            var tempCacheDatasetDir = factory.Functions.GetPathTo.TempCacheDatasetDirectory(dataset);
            if (Directory.Exists(tempCacheDatasetDir))
            {
                Directory.Delete(tempCacheDatasetDir, true);
            }
        }
    }
}
