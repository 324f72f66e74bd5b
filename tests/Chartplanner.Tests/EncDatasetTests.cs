using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.SilentDataSetUpdateManager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Storage;
using Xunit;

namespace Chartplanner.Tests
{
    // ENC datasets against a dataset server of the test's own on 127.0.0.1: the subscription list,
    // the dataset index and the files, each answered as the program reads them.
    public class EncDatasetTests : IDisposable
    {
        private const int ShipId = 0;
        private readonly Dictionary<string, byte[]> _served = new Dictionary<string, byte[]>();
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _baseUrl;

        public EncDatasetTests()
        {
            IO.OverrideStorageRootForTest();
            // One worker, so the work runs on this thread and sees this test's data folder.
            GlobalSettingsManager.SaveSetting(s => { s.MaxNumOfParallelTasksForDiskAccess = 1; s.NumberOfParallelTasksForDownload = 1; });
            var port = FreePort();
            _baseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(_baseUrl + "/");
            _listener.Start();
            Task.Run(() => Serve());
        }

        public void Dispose()
        {
            _listener.Close();
            IO.CleanupStorageRootForTest();
        }

        // An update downloads the subscribed dataset's files into the temp cache, checks each
        // MD5 and merges them into the completed dataset.
        [Fact]
        public void SubscribedDatasetIsDownloadedAndCompleted()
        {
            var file = Path.Combine("ENC_ROOT", "A", "A1.000");
            ServeDataset("DS1", (file, "chart cell", null));

            var downloader = new DatasetManagerFactory(_baseUrl).Controllers.DatasetDownloader;
            downloader.UpdateDataSets(ShipId, WebRetryMode.NoRetry, "DS1");

            var dataSets = Path.Combine(IO.StorageRootPath, "DataSets");
            Assert.Equal("chart cell", File.ReadAllText(Path.Combine(dataSets, "completed", "DS1", file)));
            Assert.True(File.Exists(Path.Combine(dataSets, "indexes", "Index-DS1-20261201000000.json")));
            Assert.Empty(downloader.GetIncompleteDatasetNames(ShipId));
        }

        // An ENC update saved over last week's longer file replaces it whole, by either download
        // handler.
        [Fact]
        public void EncUpdateDownloadReplacesAnEarlierLongerFile()
        {
            _served["/update.zip"] = Encoding.ASCII.GetBytes("this week");
            var destination = Path.Combine(IO.StorageRootPath, "update.zip");
            File.WriteAllText(destination, "last week's longer update");

            new DownloadHandlerFactory().DownloadHandler.StartDownload(
                new DownloadHandlerRequest { url = _baseUrl + "/update.zip", length = 9, fileDestination = destination });

            Assert.Equal("this week", File.ReadAllText(destination));

            File.WriteAllText(destination, "last week's longer update");
            new DownloadHandlerV2Factory().DownloadHandler.Download(_baseUrl + "/update.zip", 9, destination);
            Assert.Equal("this week", File.ReadAllText(destination));
        }

        // A downloaded file whose MD5 is not the index's is quarantined and the merge fails, so
        // the dataset stays incomplete.
        [Fact]
        public void FileWithWrongMd5IsQuarantined()
        {
            var file = Path.Combine("ENC_ROOT", "A", "A1.000");
            ServeDataset("DS1", (file, "chart cell", "00000000000000000000000000000000"));

            var downloader = new DatasetManagerFactory(_baseUrl).Controllers.DatasetDownloader;
            var ex = Assert.ThrowsAny<Exception>(() => downloader.UpdateDataSets(ShipId, WebRetryMode.NoRetry, "DS1"));
            Assert.Contains("is incorrect", ex.ToString());

            Assert.Equal("chart cell", File.ReadAllText(Path.Combine(IO.StorageRootPath, "quarantine", "DS1", file)));
            Assert.Equal(new[] { "DS1" }, downloader.GetIncompleteDatasetNames(ShipId));
        }

        // A subscription list that is still unreadable after a fresh download is reported, not
        // downloaded and read again without end.
        [Fact]
        public void UnreadableSubscriptionListIsReported()
        {
            const string unreadable = "{\"DS1\"";
            _served["/dataindexes/" + ShipId] = Compress(unreadable);
            var factory = new DatasetManagerFactory(_baseUrl);
            var listFile = factory.Functions.GetPathTo.DataSubscriptionsListFilename(ShipId);
            Directory.CreateDirectory(Path.GetDirectoryName(listFile));
            File.WriteAllText(listFile, unreadable);

            Assert.ThrowsAny<ArgumentException>(() => factory.Controllers.DatasetDownloader.GetSubscribedDatasetNames(ShipId));
        }

        // The S-63 key files (in any case) are copied only after every other file: an export that
        // fails on a chart file leaves no catalogue an ECDIS could read; a whole export copies all.
        [Fact]
        public void ExportCopiesKeyFilesLast()
        {
            var catalog = Path.Combine("ENC_ROOT", "catalog.031");
            var cell = Path.Combine("ENC_ROOT", "A1.000");
            var completed = Path.Combine(IO.StorageRootPath, "DataSets", "completed", "DS1");
            Directory.CreateDirectory(Path.Combine(completed, "ENC_ROOT"));
            File.WriteAllText(Path.Combine(completed, catalog), "catalogue");
            var indexes = Directory.CreateDirectory(Path.Combine(IO.StorageRootPath, "DataSets", "indexes")).FullName;
            File.WriteAllText(Path.Combine(indexes, "Index-DS1-20261201000000.json"), IndexJson("DS1", (catalog, "catalogue", null), (cell, "chart cell", null)));
            var downloader = new DatasetManagerFactory(_baseUrl).Controllers.DatasetDownloader;

            var failed = Directory.CreateDirectory(Path.Combine(IO.StorageRootPath, "usb1")).FullName;
            Assert.ThrowsAny<Exception>(() => downloader.ExportToPath("DS1", failed, ShipId));
            Assert.False(File.Exists(Path.Combine(failed, catalog)));

            File.WriteAllText(Path.Combine(completed, cell), "chart cell");
            var target = Directory.CreateDirectory(Path.Combine(IO.StorageRootPath, "usb2")).FullName;
            downloader.ExportToPath("DS1", target, ShipId);
            Assert.Equal("catalogue", File.ReadAllText(Path.Combine(target, catalog)));
            Assert.Equal("chart cell", File.ReadAllText(Path.Combine(target, cell)));
        }

        // A dataset install that fails on the way (the server has no index for the dataset) tells
        // the user and raises InstallationNotDone, so whoever waits for the install goes on.
        [Fact]
        public void FailedDatasetInstallIsReported()
        {
            _served["/dataindexes/" + ShipId] = Compress("{\"DS1\":\"2026-12-01 00:00:00\"}");
            GlobalSettingsManager.SaveSetting(s => s.DatemadirectWcfRestService = _baseUrl);
            var manager = new DatasetManager(new UserInteractionFactory().AskUser, new DontInformUser());
            string notDone = null;
            manager.InstallationNotDone += (sender, title) => notDone = title;

            var task = manager.InstallDataset("DS1", "Install DS1", "Test");

            Assert.True(SpinWait.SpinUntil(() => task.Status.IsAnEndStatus(), 30000));
            Assert.Equal("The Test dataset could not be installed", notDone);
        }

        // /silent-datasetupdate answers 1 for a dataset the ship is not subscribed to and 6 for an
        // empty list.
        [Fact]
        public void SilentUpdateOfUnknownDatasetExitsWithOne()
        {
            ServeDataset("DS1", (Path.Combine("ENC_ROOT", "A", "A1.000"), "chart cell", null));
            GlobalSettingsManager.SaveSetting(s => s.DatemadirectWcfRestService = _baseUrl);
            LicenseFactory.Manager.RevertToUnlicensed();
            var askUser = new UserInteractionFactory().AskUser;
            try
            {
                Assert.Equal(1, new SilentDataSetUpdateManager().Update(new[] { "/silent-datasetupdate", "NOSUCHSET" }));
                Assert.Equal(6, new SilentDataSetUpdateManager().Update(new[] { "/silent-datasetupdate", " " }));
            }
            finally
            {
                BaseFactory.RegisterInstance<IAskUser>(askUser, true);
            }
        }

        private void ServeDataset(string dataset, params (string Path, string Content, string Md5)[] files)
        {
            _served["/dataindexes/" + ShipId] = Compress("{\"" + dataset + "\":\"2026-12-01 00:00:00\"}");
            _served["/enc4sat2dataindex/" + dataset] = Compress(IndexJson(dataset, files));
            foreach (var f in files)
            {
                _served["/enc4sat2/" + dataset + "/" + f.Path.Replace(Path.DirectorySeparatorChar, '/')] = Encoding.UTF8.GetBytes(f.Content);
            }
        }

        private static string IndexJson(string dataset, params (string Path, string Content, string Md5)[] files)
        {
            var entries = files.Select(f => $"{{\"Path\":\"{f.Path.Replace("\\", "\\\\")}\",\"FileSize\":{f.Content.Length},\"FileMd5Hash\":\"{f.Md5 ?? Md5Of(f.Content)}\"}}");
            return $"{{\"Name\":\"{dataset}\",\"VolumeLabel\":\"{dataset}\",\"Files\":{{\"Files\":[{string.Join(",", entries)}]}}}}";
        }

        private static string Md5Of(string content)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(content))).Replace("-", string.Empty);
            }
        }

        // The server's form: the text's length (4 bytes, little-endian), then the gzipped text.
        private static byte[] Compress(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            var ms = new MemoryStream();
            ms.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            using (var zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(bytes, 0, bytes.Length);
            }
            return ms.ToArray();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                var found = _served.TryGetValue(context.Request.Url.AbsolutePath, out var body);
                context.Response.StatusCode = found ? 200 : 404;
                body = body ?? new byte[0];
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
