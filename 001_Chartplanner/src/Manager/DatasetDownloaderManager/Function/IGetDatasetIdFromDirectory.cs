/*
 * Gets a dataset id from a dataset directory path.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IGetDatasetIdFromDirectory
    {
        string Get(string datasetDirectoty);
    }
}
