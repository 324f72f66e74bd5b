/*
 * Contract with two calls that write a dataset, or only its permits, into an ENC export path; each
 * takes a progress reader, a cancellation token and a pause token.
 */
using System.Threading;
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Manager.EncDatasetExportManager
{
    internal interface IExportDatasetToEncPath
    {
        void ExportDatasetToEncDataPath(string dataset, string encExportPath, int encOnlineId, IProgressReader progress, CancellationToken cancellationToken, PauseToken pauseToken);
        void AddPermitsToEncDataPath(string dataset, string encExportPath, int encOnlineId, IProgressReader progress, CancellationToken cancellationToken, PauseToken pauseToken);
    }
}
