/*
 * Central source of dataset paths: the temp cache directory and index file, the indexes directory,
 * the subscription list file for each ENC Online id, the completed dataset directory and index,
 * the USB drive path and the extract directory. The completed index file name comes in one
 * overload with a date and one without.
 */
using System;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IGetPathTo
    {
        string TempCacheDatasetDirectory(string dataset);

        string TempCacheIndexFilename(string dataset, DateTime date);

        string IndexesDirectory();

        string DataSubscriptionsListFilename(int encOnlineId);
        string CompletedDatasetIndexFilename(string dataset, DateTime date);
        bool CompletedDatasetIndexFileExists(string dataset);

        string CompletedDatasetIndexFilename(string dataset);
        string CompletedDatasetDirectory(string dataset);
        string UsbDrivePath(char driveLetter);
        string ExtractDir(string dataset);
    }
}
