/*
 * Keeps two kinds of JSON on disk: the per-vessel list of subscribed datasets with their
 * timestamps, and the file index of a dataset. Both are downloaded compressed through OurWebClient
 * with retries, then decompressed by StringCompressor. The subscriptions list is written only when
 * its text has changed, under a static lock, and read back as a dictionary. If that text fails to
 * parse, it is downloaded once more and re-read. Dataset indexes are checked for structure and for
 * paths that stay inside the dataset before being returned or cached. A per-time temp cache file
 * lets an index be reused without the network.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.Manager.Logmanager;
using Dalmefen.Helpers.Utils.Exceptions;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class DataSubscriptionFunction : FunBase, IDataSubscriptionFunction
    {
        /// <summary>
        /// Static, so the read-compare-write of the subscriptions list file is serialized across
        /// all instances.
        /// </summary>
        private static readonly object _indexFileLock = new object();

        public DataSubscriptionFunction(DatasetManagerFactory factory) : base(factory) {}

        public Dictionary<string, DateTime> GetDataSubscriptionsList(int encOnlineId)
        {
            var filename = factory.Functions.GetPathTo.DataSubscriptionsListFilename(encOnlineId);
            if (!File.Exists(filename))
            {
                // A missing list yields an empty dictionary rather than null, so callers can
                // iterate without checking.
                return new Dictionary<string, DateTime>();
            }
            var json = File.ReadAllText(filename);
            return DeserializeDataSubscriptionsList(json, encOnlineId);
        }

        public void DownloadDataSubscriptionsList(int encOnlineId, WebRetryMode retryMode)
        {
            var uri = factory.Functions.UrlBuilder.Get(UrlType.DataSubscriptionsList, encOnlineId.ToString());
            new LoggingFactory().Controller.CpLogger.Log("Downloading data subscriptions list: " + uri.AbsoluteUri);
            byte[] responseData;
            using (var client = new OurWebClient())
            {
                // The error callback turns a server reply naming a not-allowed ship into
                // DownloadLargeDatasetsNotAllowedException. Other web errors are left to the retry
                // handling.
                responseData = client.DownloadWithRetries(uri, retryMode,
                    $"Downloading data subscriptions list for vessel {encOnlineId}", factory.CancellationToken, factory.PauseToken, factory.ProgressReporter,
                    delegate(WebException webException)
                    {
                        var response = webException.GetResponse();
                        if (response != null && (response.Contains("is not allowed to download large datasets") || response.Contains("is not allowed to use ENC4SAT")))
                        {
                            throw new DownloadLargeDatasetsNotAllowedException($"Ship is not allowed to download large datasets; shipId={encOnlineId}");
                        }
                    });
            }
            new LoggingFactory().Controller.CpLogger.Log($"Downloaded data subscriptions list ({responseData.Length} bytes)");
            var json = factory.Functions.StringCompressor.DecompressStringFromByteArray(responseData);
            var filename = factory.Functions.GetPathTo.DataSubscriptionsListFilename(encOnlineId);
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            lock (_indexFileLock)
            {
                var oldJson = File.Exists(filename) ? File.ReadAllText(filename) : null;
                // Identical content is not rewritten, which leaves the file's timestamp unchanged.
                if (json != oldJson)
                {
                    File.WriteAllText(filename, json);
                }
            }            

        }

        private Dictionary<string, DateTime> DeserializeDataSubscriptionsList(string json, int encOnlineId)
        {
            try
            {
                // Replaces the serializer's default length limit with the text's own length, so a
                // list longer than that default still parses.
                var serializer = new JavaScriptSerializer {MaxJsonLength = Math.Min(json.Length, int.MaxValue)};
                var data = serializer.Deserialize<Dictionary<string, string>>(json);
                var list = data.ToList();
                // Each value must match "yyyy-MM-dd HH:mm:ss" exactly under the invariant culture.
                // A value in any other form throws FormatException, which the handler below does
                // not catch.
                return list.ToDictionary(c => c.Key, c => DateTime.ParseExact(c.Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            }
            catch (Exception e) when (e.Message.Contains("Invalid object passed in"))
            {
                DownloadDataSubscriptionsList(encOnlineId, WebRetryMode.NoRetry);
                var filename = factory.Functions.GetPathTo.DataSubscriptionsListFilename(encOnlineId);
                if (File.Exists(filename) && File.ReadAllText(filename) == json)
                {
                    throw;
                }
                return GetDataSubscriptionsList(encOnlineId);
            }
        }

        public DataSubscription DownloadDatasetIndex(string dataset, string filename, WebRetryMode webRetryMode)
        {
            var uri = UriIndex(dataset);
            factory.ProgressReporter?.SetMessage("Downloading file list for " + DatasetFriendlyName.Convert(dataset));
            byte[] responseData;
            using (var client = new OurWebClient())
            {

                responseData = client.DownloadWithRetries(uri, webRetryMode, "Downloading file list for " + DatasetFriendlyName.Convert(dataset),
                    factory.CancellationToken, factory.PauseToken, factory.ProgressReporter, delegate(WebException webException)
                    {
                        // 400 and 404 become DatasetDownloaderException, since retrying would not
                        // change the result.
                        if (webException.Response is HttpWebResponse response && (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.NotFound))
                        {
                            throw new DatasetDownloaderException($"Server returned {response.StatusCode} on download {uri}");
                        }
                    });
            }
            new LoggingFactory().Controller.CpLogger.Log($"Downloaded dataset index for {dataset} ({responseData.Length} bytes)");
            factory.ProgressReporter?.SetMessage("Extracting file list for " + DatasetFriendlyName.Convert(dataset));
            var json = factory.Functions.StringCompressor.DecompressStringFromByteArray(responseData);
            // Parsing and validation run before saving, so an index that fails ReadDatasetIndex is
            // never written to disk.
            var datasetInfo = ReadDatasetIndex(json);
            factory.ProgressReporter?.SetMessage("Saving file list for " + DatasetFriendlyName.Convert(dataset));
            // A null or empty filename downloads and returns the index without caching it.
            if (!string.IsNullOrEmpty(filename))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                File.WriteAllText(filename, json);
            }
            return datasetInfo;
        }

        public DataSubscription ReadDatasetIndex(string json)
        {
            var serializer = new JavaScriptSerializer {MaxJsonLength = Math.Min(json.Length, int.MaxValue)};
            DataSubscription datasetInfo = serializer.Deserialize<DataSubscription>(json);
            // Lets a pause or cancel act right after the deserialization step.
            OnPauseCancel();
            if (datasetInfo == null)
            {
                throw new DatasetDownloaderException("Cannot deserialize (no DataSubscription)");
            }
            if (datasetInfo.Files == null)
            {
                throw new DatasetDownloaderException("Cannot deserialize (no DataSubscription.Files)");
            }
            if (datasetInfo.Files.Files == null)
            {
                throw new DatasetDownloaderException("Cannot deserialize (no DataSubscription.Files.Files)");
            }
            // Each entry's Path is changed in place, so callers receive the trimmed relative
            // paths.
            foreach (var info in datasetInfo.Files.Files)
            {
                // Trimming first lets "\a\b.000" pass as "a\b.000", which would otherwise count as
                // rooted and be rejected.
                info.Path = info.Path.TrimStart(Path.DirectorySeparatorChar);
                if (!IsPathWithinDataset(info.Path))
                {
                    throw new DatasetDownloaderException("Cannot deserialize (invalid file path in DataSubscription.Files.Files: " + info.Path + ")");
                }
            }
            return datasetInfo;
        }

        /// <summary>
        /// Accepts "a\b.000". Rejects rooted paths such as "C:\x" and any path with a ".." segment
        /// such as "a\..\..\x", even when surrounded by spaces, so entries cannot point outside the
        /// dataset directory.
        /// </summary>
        private static bool IsPathWithinDataset(string relativePath)
        {
            if (Path.IsPathRooted(relativePath))
            {
                return false;
            }
            return !relativePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Any(segment => segment.Trim() == "..");
        }

        /// <summary>
        /// Returns the cached index when the file for this dataset and time exists; otherwise
        /// downloads it and saves it to that same path. Both calls go through
        /// factory.Functions.DownloadIndexes rather than this instance.
        /// </summary>
        public DataSubscription GetOrDownloadDatasetIndexInTempCache(string dataset, DateTime time, WebRetryMode webRetryMode)
        {
            string filename = factory.Functions.GetPathTo.TempCacheIndexFilename(dataset, time);
            if (File.Exists(filename))
            {
                return factory.Functions.DownloadIndexes.ReadDatasetIndex(File.ReadAllText(filename));
            }
            return factory.Functions.DownloadIndexes.DownloadDatasetIndex(dataset, filename, webRetryMode);
        }
    }
}
