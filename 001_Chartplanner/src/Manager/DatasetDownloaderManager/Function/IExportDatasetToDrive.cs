/*
 * Exports a completed dataset to the drive with the given letter.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IExportDatasetToDrive
    {
        void ExportCompletedDataset(string dataset, char driveLetter);
    }
}
