/*
 * Provides the entry points that start NtM updates. One asks the user how to update and returns
 * the matching implementation. The other imports a given file in a background task shown in a
 * progress window. Both rely on the shared catalog-update running marker, which the online update
 * also sets.
 */
using System;
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager;
using Chartplanner.Manager.CatalogManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.NtmUpdateService;
using Chartplanner.Storage;
using Chartplanner.Utils.Communication;
using Dalmefen.Shared.Net;

namespace Chartplanner.Services.NtmUpdateService
{
    public class NtmUpdateManager : INtmUpdateManager
    {
        /// <summary>
        /// Throws while the running marker is set. Returns null when the user cancels the question,
        /// and otherwise returns the update implementation for the chosen communication option.
        /// </summary>
        public IGetNtmUpdate AskForUpdateMethod()
        {
            var factory = new NtmUpdateServiceFactory();

            if (CatalogUpdateFactory.UpdateIsRunningMarker)
            {
                throw new Exception("A catalog update is already running");
            }

            AskForNtmUpdateMethodResponse ntmRequest;
            var success = factory.AskForUpdateMethod.TryAsk(out ntmRequest);
            if (!success)
            {
                return null;
            }

            return factory.GetUpdateFunction(ntmRequest.CommunicationOption);
        }

        /// <summary>
        /// The finally block runs even when the import throws: it deletes the file only if it is an
        /// application temp file and clears the running marker. The window blocks the caller until
        /// the task ends.
        /// </summary>
        public ITaskInfo UpdateFromFileInBackgroundTask(string fullNtmFilename)
        {
            var task = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask("Update NTM", false, (cancellationToken, pauseToken, progressReader) =>
                {
                    try
                    {
                        CatalogUpdateFactory.UpdateIsRunningMarker = true;
                        new NtmUpdateServiceFactory().NtmImportUpdateManager(progressReader).Import(fullNtmFilename);
                        progressReader.SetMessage(string.Empty);
                    }
                    finally
                    {
                        new TempPathFactory().TempPathController.DeleteFileIfItIsAChartplannerTempFile(fullNtmFilename);
                        CatalogUpdateFactory.UpdateIsRunningMarker = false;
                    }
                });

            new BackgroundTaskManagerFactory().GetSingleTaskWindow().ShowUntilTaskEnded(task);
            return task;
        }
    }
}
