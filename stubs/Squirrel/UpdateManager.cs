// Stand-in for the Squirrel installer and self-updater (not served): a plain one. A program that was not installed by it (no Update.exe in the folder above) is refused as not Squirrel-installed; installed, it has no update source, so it finds and applies no update.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Squirrel
{
    public class UpdateManager : IDisposable
    {
        public UpdateManager(string urlOrPath)
        {
            var rootDirectory = Path.GetDirectoryName(Path.GetDirectoryName(ExePath));
            if (rootDirectory == null || !File.Exists(Path.Combine(rootDirectory, "Update.exe")))
            {
                throw new InvalidOperationException($"'{ExePath}' is not a Squirrel-installed app: no Update.exe in the folder above it.");
            }
        }

        private static string ExePath => (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).Location;

        public Task<UpdateInfo> CheckForUpdate() => Task.FromResult(new UpdateInfo());

        /// <summary>
        /// Returns null: there is nothing newer to apply.
        /// </summary>
        public Task<ReleaseEntry> UpdateApp(Action<int> progress = null) => Task.FromResult<ReleaseEntry>(null);

        public void CreateShortcutForThisExe()
        {
        }

        public void RemoveShortcutForThisExe()
        {
        }

        /// <summary>
        /// Starts the running program again.
        /// </summary>
        public static void RestartApp()
        {
            Process.Start(ExePath);
        }

        public void Dispose()
        {
        }
    }
}
