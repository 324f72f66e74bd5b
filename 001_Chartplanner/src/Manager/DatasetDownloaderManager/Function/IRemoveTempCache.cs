/*
 * Removes the temporary cache of one dataset.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IRemoveTempCache
    {
        void Remove(string dataset);
    }
}
