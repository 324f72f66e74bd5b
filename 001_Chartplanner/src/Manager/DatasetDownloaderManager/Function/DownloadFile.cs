/*
 * Downloads one file of a dataset by its index entry and writes the bytes to a given local path,
 * using a caller-supplied OurWebClient with retries.
 */
using System;
using System.IO;
using System.Net;
using Chartplanner.Helper.Utils.Web;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class DownloadFile : FunBase, IDownloadFile
    {
        public DownloadFile(DatasetManagerFactory factory) : base(factory) 
        {}

        public void Download(OurWebClient client, string dataset, FileIndexFile file, string fullFileName, WebRetryMode webRetryMode)
        {
            // Index paths use the local separator, and the URL needs '/': "a\b.000" in dataset D
            // becomes "D/a/b.000".
            var url = UriFile(dataset + "/" + file.Path.Replace(Path.DirectorySeparatorChar, '/'));
            var responseData = client.DownloadWithRetries(url, webRetryMode, "Downloading dataset " + DatasetFriendlyName.Convert(dataset) + ", file " + Path.GetFileName(fullFileName),
                factory.CancellationToken, factory.PauseToken, factory.ProgressReporter, delegate (WebException webException)
                {
                    // 400 and 404 end the download with DatasetDownloaderException; other web
                    // errors go to the retry logic.
                    if (webException.Response is HttpWebResponse response && (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.NotFound))
                    {
                        throw new DatasetDownloaderException($"Server returned {response.StatusCode} on download {url}");
                    }
                });
            // The whole file is held in memory and then written in one call, replacing any
            // existing file at that path.
            File.WriteAllBytes(fullFileName, responseData);
        }
    }
}
