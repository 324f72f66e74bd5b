/*
 * Installs the "EncxDll" dataset through a DatasetManager and relays its completion events. On
 * success it writes a ManageEnc configuration file pointing at the dongle file, clears the license
 * cache, raises InstallationDone and marks the application as needing a restart. A progress window
 * is shown only when the user-interaction object is not a DontAskUser.
 */
using System;
using System.IO;
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.EncViewer
{
    internal class EncxDllInstaller
    {
        private readonly IAskUser _askUser;
        private readonly DatasetManager _datasetManager;

        public event EventHandler InstallationDone;
        public event EventHandler<string> InstallationNotDone;

        public EncxDllInstaller(IAskUser askUser, IInformUser informUser)
        {
            _askUser = askUser;
            _datasetManager = new DatasetManager(askUser, informUser);
            // These handlers are attached once here, so they run for each installation that this
            // manager reports.
            _datasetManager.InstallationDone += OnInstallationDone;
            _datasetManager.InstallationNotDone += OnInstallationNotDone;
        }

        internal ITaskInfo DownloadAndInstall(string taskName)
        {
            var installEncxTask = _datasetManager.InstallDataset("EncxDll", taskName, "Voyage Planning");

            // With DontAskUser no window is shown; the caller receives the task info in either
            // case.
            if (!(_askUser is DontAskUser))
            {
                var window = new BackgroundTaskManagerFactory().GetSingleTaskWindow();
                window.ShowUntilTaskEnded(installEncxTask, true);
            }

            return installEncxTask;
        }

        private void OnInstallationDone(object sender, EventArgs e)
        {
            // The config file is written and the license cache cleared before InstallationDone is
            // raised, so subscribers see the installed state.
            AddManageEncConfigFile();
            EncViewerLibrary.InvalidateLicenseCache();

            InstallationDone?.Invoke(this, EventArgs.Empty);

            // Show user that application should be restarted
            var restartManager = RestartManager.Instance;
            restartManager.SetRestartRequired($"because the Voyage Planning runtime has been installed.");
        }

        private void OnInstallationNotDone(object sender, string e)
        {
            InstallationNotDone?.Invoke(this, e);
        }

        private static void AddManageEncConfigFile()
        {
            var manageEncConfigLines = new[]
            {
                "Device = 256",
                "Product = 8",
                $"DfsFile = {EncViewerLibrary.DongleFilePath}"
            };
            // Overwrites any existing manageenc.config under the storage root.
            File.WriteAllLines(Path.Combine(Chartplanner.Storage.IO.StorageRootPath, @"ManageEnc\manageenc.config"), manageEncConfigLines);
        }
    }
}
