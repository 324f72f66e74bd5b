/*
 * From the files a dataset needs, returns the ones that are missing or changed, plus their total
 * size in megabytes.
 */
using System.Collections.Concurrent;


namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IGetMissingAndChangedFiles
    {
        ConcurrentQueue<FileIndexFile> Get(string dataset, ConcurrentQueue<FileIndexFile> filesWeNeedToHave,
            out decimal MissingAndChangedMegabytes);
    }
}
