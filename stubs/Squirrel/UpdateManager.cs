// Stand-in for Squirrel's UpdateManager: finds the install beside ..\Update.exe, reads RELEASES from the update source and unpacks a newer full package into app-<version>.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace Squirrel
{
    public class UpdateManager : IDisposable
    {
        private readonly string _updateSource;
        private readonly string _rootDirectory;

        /// <summary>
        /// Throws when the program was not installed by Squirrel: no Update.exe in the folder above
        /// the program's own.
        /// </summary>
        public UpdateManager(string urlOrPath)
        {
            _updateSource = urlOrPath;
            _rootDirectory = Path.GetDirectoryName(AppDirectory);
            if (_rootDirectory == null || !File.Exists(Path.Combine(_rootDirectory, "Update.exe")))
            {
                throw new InvalidOperationException($"'{ExePath}' is not a Squirrel-installed app: no Update.exe in the folder above it.");
            }
        }

        private static string ExePath => (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).Location;

        private static string AppDirectory => Path.GetDirectoryName(ExePath);

        /// <summary>
        /// The version of the running program: from its app-x.y.z folder, else from its assembly.
        /// </summary>
        private static Version CurrentVersion
        {
            get
            {
                var folder = Path.GetFileName(AppDirectory);
                return folder.StartsWith("app-") && Version.TryParse(folder.Substring(4), out var version)
                    ? version
                    : (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName().Version;
            }
        }

        public Task<UpdateInfo> CheckForUpdate()
        {
            return Task.Run(() => new UpdateInfo(CurrentVersion, ReleaseEntry.ParseReleaseFile(ReadText("RELEASES"))));
        }

        /// <summary>
        /// Unpacks the newest full package into app-&lt;version&gt; beside the running one; returns null
        /// when there is nothing newer.
        /// </summary>
        public Task<ReleaseEntry> UpdateApp(Action<int> progress = null)
        {
            return Task.Run(async () =>
            {
                var updateInfo = await CheckForUpdate();
                var release = updateInfo.ReleasesToApply.LastOrDefault(r => !r.IsDelta);
                if (release == null)
                {
                    return null;
                }

                progress?.Invoke(0);
                var packages = Directory.CreateDirectory(Path.Combine(_rootDirectory, "packages")).FullName;
                var package = Path.Combine(packages, release.Filename);
                CopyFromSource(release.Filename, package);
                progress?.Invoke(50);

                var appDirectory = Path.Combine(_rootDirectory, "app-" + release.Version);
                using (var archive = ZipFile.OpenRead(package))
                {
                    foreach (var entry in archive.Entries.Where(e => e.FullName.StartsWith("lib/") && e.Name.Length > 0))
                    {
                        // lib/<framework>/<path> goes to app-<version>/<path>.
                        var relative = entry.FullName.Substring(entry.FullName.IndexOf('/', 4) + 1);
                        var target = Path.Combine(appDirectory, relative.Replace('/', Path.DirectorySeparatorChar));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }

                File.AppendAllText(Path.Combine(packages, "RELEASES"), release.EntryAsString + Environment.NewLine);
                progress?.Invoke(100);
                return release;
            });
        }

        public void CreateShortcutForThisExe()
        {
            foreach (var shortcut in ShortcutPaths())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(shortcut));
                File.WriteAllText(shortcut, "[InternetShortcut]\r\nURL=" + new Uri(ExePath).AbsoluteUri + "\r\nIconFile=" + ExePath + "\r\nIconIndex=0\r\n");
            }
        }

        public void RemoveShortcutForThisExe()
        {
            foreach (var shortcut in ShortcutPaths().Where(File.Exists))
            {
                File.Delete(shortcut);
            }
        }

        /// <summary>
        /// Starts the newest installed version of the running program.
        /// </summary>
        public static void RestartApp()
        {
            var root = Path.GetDirectoryName(AppDirectory);
            var newest = Directory.GetDirectories(root, "app-*")
                .Select(d => new { Directory = d, Ok = Version.TryParse(Path.GetFileName(d).Substring(4), out var v), Version = v })
                .Where(d => d.Ok && File.Exists(Path.Combine(d.Directory, Path.GetFileName(ExePath))))
                .OrderBy(d => d.Version)
                .LastOrDefault();
            Process.Start(newest == null ? ExePath : Path.Combine(newest.Directory, Path.GetFileName(ExePath)));
        }

        public void Dispose()
        {
        }

        private static string[] ShortcutPaths()
        {
            var name = Path.GetFileNameWithoutExtension(ExePath) + ".url";
            return new[]
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), name),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), name)
            };
        }

        private bool SourceIsUrl => Uri.TryCreate(_updateSource, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

        private string ReadText(string fileName)
        {
            if (SourceIsUrl)
            {
                using (var client = new WebClient())
                {
                    return client.DownloadString(_updateSource.TrimEnd('/') + "/" + fileName);
                }
            }

            return File.ReadAllText(Path.Combine(_updateSource, fileName));
        }

        private void CopyFromSource(string fileName, string target)
        {
            if (SourceIsUrl)
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(_updateSource.TrimEnd('/') + "/" + fileName, target);
                }
            }
            else if (!string.Equals(Path.GetFullPath(Path.Combine(_updateSource, fileName)), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(Path.Combine(_updateSource, fileName), target, true);
            }
        }
    }
}
