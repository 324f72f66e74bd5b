using System;
using System.IO;
using System.Linq;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net;
using static Chartplanner.Helper.Net.Check;
using Chartplanner.Helper.Utils;
using Chartplanner.Manager;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.NTM;
using Chartplanner.Storage.Locations;
using Dalmefen.Helpers.Utils.Zip;

namespace Chartplanner.Services.NtmUpdateService
{
    /// <summary>
    /// Moves downloaded NtM week folders from a source directory into the NtM storage folder,
    /// consuming the source files as it goes.
    /// </summary>
    internal class NtmWeeksImporter
    {
        private readonly string sourceDirectory;

        public NtmWeeksImporter(string sourceDirectory)
        {
            this.sourceDirectory = sourceDirectory;
        }


        internal void Import(IProgressReader progressReporter = null)
        {
            var factory = new NtmFactory();
            // The available weeks are reset before the source folder is checked, so they are
            // cleared even when there is nothing to import.
            factory.Repository.AvailableNtmWeeks.ResetAvailableWeeks();
            var sourceDir = Path.Combine(sourceDirectory, "NTM");
            if (!Directory.Exists(sourceDir)) { return; }
            // Each top-level subfolder of NTM is treated as one week and keeps its folder name
            // under the destination.
            var ntmWeeksDirs = Directory.EnumerateDirectories(sourceDir, "*.*", SearchOption.TopDirectoryOnly).ToList();
            if (progressReporter != null) { progressReporter.SetPercentageCompleted(0); }
            int cur = 0;
            foreach (var ntmWeeksDir in ntmWeeksDirs)
            {
                var destinationDir = Path.Combine(NtmLocations.FullNtmFolderPath, Path.GetFileName(ntmWeeksDir));
                ImportDirectory(ntmWeeksDir, destinationDir);
                RestartManager.Instance.SetRestartRequired("because NtM updates have been imported");
                // Integer progress: with 3 week folders, this reports 33, 66 and then 100.
                if (progressReporter != null) { progressReporter.SetPercentageCompleted(100 * (++cur) / ntmWeeksDirs.Count); }
            }
        }

        private void ImportDirectory(string sourceDir, string destinationDir)
        {
            // Every file is either deleted or moved, so no files are left in the source tree.
            foreach (var sourceFileName in Directory.EnumerateFiles(sourceDir, "*.*", SearchOption.AllDirectories))
            {
                // SQL scripts are discarded rather than copied into the NtM folder.
                if (Path.GetExtension(sourceFileName) == ".sql")
                {
                    File.Delete(sourceFileName);
                }
                else
                {
                    // Any path containing the database file name matches, case-insensitively,
                    // including names in subfolders.
                    if (sourceFileName.IndexOf(DatabaseConnectionManager.DatabaseFileName, StringComparison.OrdinalIgnoreCase) >= 0)
                    {   // this was a database update, which is not imported in this way
                        File.Delete(sourceFileName);
                    }
                    else
                    {
                        ImportFile(sourceDir, sourceFileName, destinationDir);
                    }
                }
            }
        }


        private static void ImportFile(string sourceDir, string sourceFileName, string destinationDir)
        {
            // Strips the week folder prefix to keep the relative path, so "...\2301\charts\a.tif"
            // becomes "charts\a.tif" under destinationDir.
            var destinationFile = Path.Combine(destinationDir, sourceFileName.Replace(sourceDir, String.Empty).TrimStart(Path.DirectorySeparatorChar));

            var deleteHelper =new FileInUseHelper(new UserInteractionFactory().AskUser);
            // The old file is removed first because File.Move does not overwrite an existing
            // target.
            deleteHelper.Do(() => { destinationFile.DeleteIfExists(); });

            // Creates any nested subfolders the relative path needs before the move.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationFile));

            var moveHelper = new FileInUseHelper(new UserInteractionFactory().AskUser);
            moveHelper.Do(() => File.Move(sourceFileName, destinationFile));

        }
    }
}
