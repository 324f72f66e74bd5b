using static System.Environment;
using System;
using System.IO;
using static System.IO.Path;
using static System.Threading.Thread;
using System.Linq;
using System.Reflection;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.Logmanager;
using static Chartplanner.Storage.IO;
using System.Windows;
using Chartplanner.Manager.UserInteraction;
using System.Text;
using System.Security.Cryptography;
using Chartplanner.BackgroundTasks;
using Squirrel;
using Chartplanner.Manager.ApplicationManager;
using System.Text.RegularExpressions;

namespace Chartplanner.Manager.ChartplannerUpdateManager
{
    /// <summary>
    /// Checks and applies updates through Squirrel and keeps a local copy of the packages for other
    /// users.
    /// </summary>
    public class ChartplannerVersionManager : IChartplannerVersionManager
    {
        private const string _releasesFileName = "RELEASES";
        private readonly ICpLogger _logger;

        public ChartplannerVersionManager(ICpLogger logger)
        {
            _logger = logger;
        }

        public string GetUpdateInformation()
        {
            string updateUrl = GlobalSettingsManager.GetSetting(s => s.ChartplannerUpdateUrl);
            string updateInformation = string.Empty;

            try
            {
                // The update source is the URL from the global settings.
                using (var mgr = new UpdateManager(updateUrl))
                {
                    // Blocks on the task result; on the UI thread this freezes it until the check
                    // ends.
                    var updateInfo = mgr.CheckForUpdate().Result;
                    if ((updateInfo.ReleasesToApply == null) || (updateInfo.ReleasesToApply.Count() == 0))
                    {
                        return Defines.SoftwareUpToDate;
                    }
                    // Rounds up to whole MB, e.g. 29240239 + 8293176 bytes is about 35.8, shown as
                    // 36 MB.
                    decimal size = Math.Ceiling((decimal)updateInfo.ReleasesToApply.Sum(r => r.Filesize) / 1024 / 1024);
                    updateInformation = $"version {updateInfo.FutureReleaseEntry.Version} available (download size {size} MB)";
                }
            }
            catch (Exception ex)
            {
                _logger.Log(ex);
                // Any failure, offline included, gives the "unknown" text, not an exception.
                updateInformation = Defines.SoftwareUpdatesUnknown;
            }

            _logger.Log(PrefixLogMessage(("GetUpdateInformation: " + updateInformation)));
            return updateInformation;
        }

        // used by CpUpdateFileProcessor, a file is loaded in cp, application exits and starts commandline updater
        public void ApplyAllUpdatesInBackground(IProgressReader progressReader)
        {
            _logger.Log(PrefixLogMessage("ApplyAllUpdates start"));
            progressReader.SetMessage("Downloading and applying the updates");
            ReleaseEntry updateApp = null;
            using (var mgr = new UpdateManager(GlobalSettingsManager.GetSetting(s => s.ChartplannerUpdateUrl)))
            {
                updateApp = mgr.UpdateApp(
                    (int progressPercentage) =>
                    {
                        progressReader.SetPercentageCompleted(progressPercentage);
                    }).Result;
            }
            if (updateApp == null)
            {
                progressReader.SetMessage(Defines.SoftwareUpToDate);
                return;
            }
            progressReader.SetMessage("Copying files.");
            CopyNewSoftwareForOtherUsers();
            progressReader.SetPercentageCompleted(100);
            progressReader.SetMessage($"Update to version {updateApp.Version} was successful.");
            RestartManager.Instance.SetRestartRequired("because a new Chartplanner software version was installed");            
            _logger.Log(PrefixLogMessage("ApplyAllUpdates succes"));
        }

        // used by menu (Help Update Check for updates) and CpUpdateFileProcessor (in MenuHelpUpdateCommand class)
        public void ApplyAllUpdates(IProgressIndicator progressIndicator = null)
        {
            _logger.Log(PrefixLogMessage("ApplyAllUpdates start"));
            // Cancel and close stay off during download and apply, and closing is allowed again
            // only on success.
            progressIndicator?.SetCanCancel(false);
            progressIndicator?.SetCanClose(false);
            progressIndicator?.SetMessage("Downloading and applying the updates");
            ReleaseEntry updateApp = null;
            using (var mgr = new UpdateManager(GlobalSettingsManager.GetSetting(s => s.ChartplannerUpdateUrl)))
            {
                updateApp = mgr.UpdateApp(
                    (int progressPercentage) =>
                    {
                        progressIndicator?.SetProgressed(progressPercentage);
                    }).Result;
            }
            if (updateApp == null)
            {
                progressIndicator?.SetMessage(Defines.SoftwareUpToDate);
                progressIndicator?.SetCanClose(true);
                return;
            }
            progressIndicator?.SetMessage("Copying files.");
            CopyNewSoftwareForOtherUsers();
            progressIndicator?.SetProgressed(100);
            progressIndicator?.SetMessage($"Update to version {updateApp.Version} was successful.");
            RestartManager.Instance.SetRestartRequired("because a new Chartplanner software version was installed");
            progressIndicator?.SetCanClose(true);
            _logger.Log(PrefixLogMessage("ApplyAllUpdates succes"));
        }

        private string PrefixLogMessage(string message)
        {
            return $"{MachineName} {UserName} {message}";
        }

        /// <summary>
        /// Copies the installed packages into the shared local path when that copy is missing or
        /// older than the installed version.
        /// </summary>
        private void CopyNewSoftwareForOtherUsers()
        {
            _logger.Log(PrefixLogMessage(nameof(CopyNewSoftwareForOtherUsers)));
            // Without Update.exe one level up there is no packages dir to copy from.
            if (!ApplicationWasStartedFromSquirrel())
            {
                _logger.Log(PrefixLogMessage("not " + nameof(ApplicationWasStartedFromSquirrel)));
                return;
            }
            CreateDirectoryIfNotExists(Defines.LocalSoftwareUpdatePath);

            // example of a release file content:
            // c62bc9a35b0bbbb1294f624d52a94d40fe1dd9f2 Chartplanner-3.0.2416-full.nupkg 29240239
            // c62bc9a35b0bbbb1294f624d52a94d40fe1dd9f2 Chartplanner-3.0.2416-delta.nupkg 8293176

            // Determine the version that we have installed here (in packages dir) and what we have in our
            // storage path, if we have picked up an older version from the server earlier
            // If we have a newer verion in the package dir: copy all files over our current files.
            // This is mainly the case before the first restart of a new version.
            // Usually releases/latest will be what we also have in our storage path already,
            // except (for a short time) when a version was just installed (and copied to our path entire by the installer).

            var latestVersionInPackageDir = GetLatestVersionNumber(GetReleasesFileContent("..\\packages"));
            _logger.Log(PrefixLogMessage($"{nameof(latestVersionInPackageDir)} = {latestVersionInPackageDir}"));

            var latestVersionInStorage = GetLatestVersionNumber(GetReleasesFileContent(LocalSoftwareUpdatePath));
            _logger.Log(PrefixLogMessage($"{nameof(latestVersionInStorage)}= {latestVersionInStorage}"));
            
            // A missing or unreadable local RELEASES gives 0.0.0, which counts as missing when the
            // packages dir has a real version.
            if ((latestVersionInStorage.Major == 0 && latestVersionInPackageDir.Major > 0) || 
                (latestVersionInStorage < latestVersionInPackageDir))
            {
                // it seems the installation 'broke' the local version (incomplete)
                TryToEmptyTheLocalSoftwareUpdatePath();

                // The relative "..\\packages" depends on the current directory being the app dir.
                foreach (FileInfo file in new DirectoryInfo("..\\packages").GetFiles("*.nupkg"))
                {
                    var destFile = Combine(LocalSoftwareUpdatePath, file.Name);
                    _logger.Log(PrefixLogMessage("copy " + file.FullName + " to " + destFile));
                    System.IO.File.Copy(file.FullName, destFile, true);
                }
                var sourceReleasesFile = Combine("..\\packages", _releasesFileName);
                var destReleasesFile = Combine(LocalSoftwareUpdatePath, _releasesFileName);
                // RELEASES is copied last so a reader does not see it before the packages it
                // lists.
                System.IO.File.Copy(sourceReleasesFile, destReleasesFile, true);
            }
        }

        /// <summary>
        /// Best effort: a locked file stops the loop and the error is ignored.
        /// </summary>
        public void TryToEmptyTheLocalSoftwareUpdatePath()
        {
            try
            {
                foreach (FileInfo file in new DirectoryInfo(LocalSoftwareUpdatePath).GetFiles())
                {
                    System.IO.File.Delete(file.FullName);
                }
            }
            catch { }
        }
        
        /// <summary>
        /// A missing file gives an empty string, which GetLatestVersionNumber turns into 0.0.0.
        /// </summary>
        string GetReleasesFileContent(string directory)
        {            
            string releaseFile = Combine(directory, _releasesFileName);
            if (!System.IO.File.Exists(releaseFile))
            {
                return string.Empty;
            }            
            return System.IO.File.ReadAllText(releaseFile);            
        }

        // example release file content:
        // c62bc9a35b0bbbb1294f624d52a94d40fe1dd9f2 Chartplanner-3.0.2416-full.nupkg 29240239
        // c62bc9a35b0bbbb1294f624d52a94d40fe1dd9f2 Chartplanner-3.0.2416-delta.nupkg 8293176
        public Version GetLatestVersionNumber(string releasesFileContent)
        {
            // find the versions, return the latest
            return Regex.Matches(releasesFileContent, @"Chartplanner\-(?<versienummer>\d+\.\d+\.\d+).*\.nupkg")
                .Cast<Match>()
                .Select(match => new Version(match.Groups["versienummer"].Value))
                .DefaultIfEmpty(new Version(0, 0, 0))
                .Max();
        }

        // Squirrel doesn't need a restart when an update is applied by the cp-user itself (so not while other users run CP)
        // that cleans things up and sets the shortcuts back to the latest version
        // our code installs nupkg file in the local path, *outside* of the squirrel application dir
        // the next restart goes the fast route: Squirrel also sees what we have put in the local directory (sortof magic), Cp starts
        // automatically moving the files and clean up for other users is the result

        private static string LocalSoftwareUpdatePath
        {
            get { return Combine(StorageRootPath, Defines.LocalSoftwareUpdatePath); }
        }

        /// <summary>
        /// Updates from the local copy; false if there is no RELEASES, the lock does not go away,
        /// or nothing was applied.
        /// </summary>
        public bool ApplyAllUpdatesFromLocalStorage()
        {            
            if (!System.IO.File.Exists(Path.Combine(LocalSoftwareUpdatePath, _releasesFileName)))
            {
                _logger.Log(PrefixLogMessage($"{nameof(ApplyAllUpdatesFromLocalStorage)}: did not find {_releasesFileName}"));
                return false;
            }
            // take a short break for an apparent squirrel lock, wait for it to be released for at most ...
            if (!WaitForSquirrelToReleaseItsLock())
            {
                _logger.Log(PrefixLogMessage($"{nameof(ApplyAllUpdatesFromLocalStorage)}: skipped because of lock"));
                return false;
            }            
            ReleaseEntry updateApp = null;
            using (var mgr = new UpdateManager(LocalSoftwareUpdatePath))
            {
                updateApp = mgr.UpdateApp().Result;
            }
            _logger.Log(PrefixLogMessage(($"{nameof(ApplyAllUpdatesFromLocalStorage)} result: " + (updateApp == null ? "null" : updateApp.EntryAsString))));

            return updateApp != null;

        }
        
        // the squirrel lock is something like C:\Users\<user>\AppData\Local\Temp\.squirrel-lock-<hash>
        // the hash is the SHA1 hash of "C:\Users\<user>\AppData\Local\Dalmefen-Chartplanner"
        bool WaitForSquirrelToReleaseItsLock()
        {
            var squirrelLockFileName = GetSquirrelLockFileName();
            // The timeout comes from settings; 0 or less skips the loop and returns false.
            DateTime waitUntil = DateTime.Now.AddSeconds(GlobalSettingsManager.GetSetting(s => s.MaxWaitSecondsForSquirrelLock));

            while (DateTime.Now < waitUntil)
            {
                if (!System.IO.File.Exists(squirrelLockFileName))
                {
                    _logger.Log(PrefixLogMessage($"Locked released ({squirrelLockFileName})"));
                    return true;
                }
                _logger.Log(PrefixLogMessage($"Waiting for {squirrelLockFileName}"));
                // Polls twice a second, logging each wait.
                Sleep(500);
            }
            return false;
        }

        string GetSquirrelLockFileName()
        {
            // The lock name must be computed the same way Squirrel does, or the wait never sees
            // it.
            var squirrelAppDirectory = Path.Combine(GetFolderPath(SpecialFolder.LocalApplicationData), "Dalmefen-Chartplanner");
            // determine SHA1 hash
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(squirrelAppDirectory)))
            {
                using (var hasher = SHA1.Create())
                {
                    // Hex without dashes, in upper case as BitConverter gives it.
                    return Path.Combine(GetTempPath(), ".squirrel-lock-" + BitConverter.ToString(hasher.ComputeHash(stream)).Replace("-", string.Empty));
                }
            }
        }

        private bool ApplicationWasStartedFromSquirrel()
        {
            bool value = System.IO.File.Exists(
                Combine(GetDirectoryName(Assembly.GetEntryAssembly().Location), "..", "Update.exe"));
            _logger.Log(PrefixLogMessage($"{nameof(ApplicationWasStartedFromSquirrel)}: {value}"));
            return value;
        }
    }

}
