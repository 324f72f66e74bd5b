/*
 * Downloads the files a dataset is missing for a given time into the temp cache.
 */
using System;
using Chartplanner.Helper.Utils.Web;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IDownloadDatasetUpdates
    {
        void DownloadMissingFilesIntoTempCache(string dataset, DateTime time, WebRetryMode webRetryMode);
    }
}
