/*
 * Extracts a dataset by name and returns a string.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IExtractDataset
    {
        string Extract(string dataset);
    }
}
