/*
 * Entry point for dataset work: download the subscription list for an ENC Online id, update
 * datasets, export to a USB drive or a path, import, and list subscribed, incomplete and completed
 * datasets.
 */
using System.Collections.Generic;
using Chartplanner.Helper.Utils.Web;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Manager.DatasetDownloaderManager.Controller
{
    public interface IDatasetDownloaderController
    {
        void DownloadDataSubscriptionsList(int encOnlineId, string userNoteOnFailure = null);
        YearWeek GetYearWeekOfCompletedDataset(string dataset);

        /// <summary>
        /// datasetNames is a params array, so callers may pass no names, one name or several.
        /// </summary>
        void UpdateDataSets(int encOnlineId, WebRetryMode webRetryMode, params string[] datasetNames);

        void ExportToUsbStick(string dataset, char driveLetter, int encOnlineId);

        void ExportToPath(string dataset, string path, int encOnlineId);

        void ImportData();

        List<string> GetSubscribedDatasetNames(int encOnlineId);

        List<string> GetIncompleteDatasetNames(int encOnlineId);

        List<string> GetCompletedDatasetNames();
    }
}
