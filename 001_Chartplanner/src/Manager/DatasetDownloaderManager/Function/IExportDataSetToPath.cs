/*
 * Exports a completed dataset to a directory path.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IExportDataSetToPath
    {
        void ExportCompletedDataset(string dataset, string path);
    }
}
