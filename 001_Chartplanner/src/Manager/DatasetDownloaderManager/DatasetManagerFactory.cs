/*
 * Holds the shared context for one dataset operation: the progress reader, the cancellation and
 * pause tokens, the service base URL and a DataSets folder under the storage root. Controllers and
 * Functions are created anew on every read, each given this factory, so all of them see the same
 * context.
 */
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Threading;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils;
using Chartplanner.Storage;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    [DebuggerStepThrough]
    public class DatasetManagerFactory : BaseFactory
    {
        public string BaseUrl;
        public string BasePath;

        /// <summary>
        /// For work outside a background task: progress is discarded and cancellation never
        /// signals.
        /// </summary>
        public DatasetManagerFactory(string baseUrl)
            : this(NULLProgressReporter.Instance, baseUrl, CancellationToken.None,
                PauseToken.None)
        {
        }

        public DatasetManagerFactory(IProgressReader progressReporter, string baseUrl, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            ProgressReporter = progressReporter;
            CancellationToken = cancellationToken;
            PauseToken = pauseToken;
            BaseUrl = baseUrl;
            BasePath = Path.Combine(IO.StorageRootPath, "DataSets");
        }

        public IProgressReader ProgressReporter { get; }
        public CancellationToken CancellationToken { get; }
        public PauseToken PauseToken { get; }

        public Controllers Controllers => new Controllers(this);
        internal Functions Functions => new Functions(this);
    }
}
