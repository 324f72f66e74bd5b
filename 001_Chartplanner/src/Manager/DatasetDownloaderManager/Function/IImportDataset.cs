/*
 * Imports dataset data from a directory or from an Enc4Sat cache.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IImportDataset
    {
        void ImportFromDirectory(string sourceDirectory);
        void ImportFromEnc4SatCache(string enc4SatDvdCacheDir);
    }
}
