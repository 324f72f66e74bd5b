/*
 * Extracts a named dataset and returns a string.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager.Controller
{
    public interface IDatasetExtractor
    {
        string Extract(string datasetName);
    }
}
