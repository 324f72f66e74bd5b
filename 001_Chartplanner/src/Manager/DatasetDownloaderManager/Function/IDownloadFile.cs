/*
 * Downloads one indexed file of a dataset using the given web client and retry mode.
 */
using Chartplanner.Helper.Utils.Web;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IDownloadFile
    {
        void Download(OurWebClient client, string dataset, FileIndexFile file, string fullFileName, WebRetryMode webRetryMode);
    }
}
