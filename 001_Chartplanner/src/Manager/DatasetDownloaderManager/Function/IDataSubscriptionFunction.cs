/*
 * Handles data subscriptions. It downloads and reads the subscription list for an ENC Online id,
 * and downloads, parses or gets from the temp cache a dataset index. GetDataSubscriptionsList
 * returns a map of strings to DateTime values.
 */
using System;
using System.Collections.Generic;
using Chartplanner.Helper.Utils.Web;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IDataSubscriptionFunction
    {
        void DownloadDataSubscriptionsList(int encOnlineId, WebRetryMode retryMode);
        Dictionary<string,DateTime> GetDataSubscriptionsList(int encOnlineId);
        DataSubscription DownloadDatasetIndex(string dataset, string saveCopyFilename, WebRetryMode retryMode);
        DataSubscription ReadDatasetIndex(string json);
        DataSubscription GetOrDownloadDatasetIndexInTempCache(string dataset, DateTime time, WebRetryMode retryMode);
    }
}
