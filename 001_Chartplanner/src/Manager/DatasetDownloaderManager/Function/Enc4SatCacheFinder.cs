/*
 * Finds folders that hold downloaded chart DVD data, based on the settings of the ENC4SAT program.
 * GetDvdCacheDirs draws candidate cache roots from GetCacheDirs. Those roots come from two places:
 * the alternative path settings in matching config files under the local app-data folder, and any
 * folder named Cache inside IsolatedStorage under three app-data roots. It then keeps the DVD
 * subfolders that exist. Every stage except FindCacheDirs is a lazy iterator, so no file-system
 * work or logging happens until the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    internal class Enc4SatCacheFinder : IWtfEnc4SatCacheFinder
    {
        /// <summary>
        /// Candidate roots that do not exist are logged and skipped. Each existing root is checked
        /// for the three subfolder names in fixed order, so one root can yield up to three paths.
        /// </summary>
        public IEnumerable<string> GetDvdCacheDirs()
        {
            foreach (var cacheDir in GetCacheDirs())
            {
                if (!Directory.Exists(cacheDir))
                {
                    Log("not found cacheDir: " + cacheDir);
                    continue;
                }

                foreach (var subDirName in new[] {"ENCDVD", "AVCSAIOCD", "AVCSDVD"})
                {
                    var subDir = Path.Combine(cacheDir, subDirName);
                    var subDirExists = Directory.Exists(subDir);
                    Log($"possible dvd dir: {subDir} exists={subDirExists}");
                    if (subDirExists)
                        yield return subDir;
                }
            }
        }

        /// <summary>
        /// A new LoggingFactory is built on every call, and every message is prefixed with the
        /// class name so these lines can be found in the shared log.
        /// </summary>
        private void Log(string message)
        {
            new LoggingFactory().Controller.CpLogger.Log("Enc4SatCacheFinder " + message);
        }

        private IEnumerable<string> GetCacheDirs()
        {
            // Union drops repeated paths by ordinary string equality, so the same folder written
            // with different case or a trailing separator still comes through twice. Config-file
            // paths come before isolated-storage paths.
            return GetConfiguredCaches(
                    GetEnc4SatConfigFiles(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)))
                .Union(CacheDirsInIsolatedStorage());
        }

        /// <summary>
        /// Accepts any file-name sequence, which lets callers pass their own list. A file that
        /// cannot be opened or parsed is logged and skipped. Each file yields at most two paths,
        /// storage before UNC, each with Cache appended; for example, a storage path of D:\Charts
        /// gives D:\Charts\Cache.
        /// </summary>
        internal IEnumerable<string> GetConfiguredCaches(IEnumerable<string> configFileNames)
        {
            foreach (var configFileName in configFileNames)
            {
                var configFilePath = configFileName;
                XElement configFile = null;
                try
                {
                    using (var stream = new FileStream(configFilePath, FileMode.Open))
                    {
                        configFile = XElement.Load(stream);
                    }
                }
                catch
                {
                    Log("cannot read or parse enc4sat config file: " + configFilePath);
                    continue;
                }


                // Takes the first setting whose name attribute matches, then that setting's first
                // value element. The null-conditional steps give null when either one is missing.
                var alternativeStoragePath =
                    configFile.Descendants("setting")
                        .Where(s => s.Attribute("name").Value == "AlternativeStoragePath")
                        .FirstOrDefault()?.Descendants("value")
                        .FirstOrDefault()?.Value;


                // Missing, empty or whitespace-only values produce nothing for this setting.
                if (!string.IsNullOrWhiteSpace(alternativeStoragePath))
                {
                    Log("alternativeStoragePath " + alternativeStoragePath + " in " + configFilePath);

                    yield return Path.Combine(alternativeStoragePath, "Cache");
                }

                // This lookup is independent of the storage path, so a file that has both settings
                // yields both cache paths.
                var alternativeUncPath =
                    configFile.Descendants("setting")
                        .Where(s => s.Attribute("name").Value == "AlternativeUncPath")
                        .FirstOrDefault()?.Descendants("value")
                        .FirstOrDefault()?.Value;


                if (!string.IsNullOrWhiteSpace(alternativeUncPath))
                {
                    Log("alternativeUncPath " + alternativeUncPath + " in " + configFilePath);
                    yield return Path.Combine(alternativeUncPath, "Cache");
                }
            }
        }

        /// <summary>
        /// Both base folders are searched recursively for files with either config file name. A
        /// missing base is logged and skipped.
        /// </summary>
        private IEnumerable<string> GetEnc4SatConfigFiles(string localAppData)
        {
            var bases = new List<string>
            {
                Path.Combine(localAppData, "Apps"),
                Path.Combine(localAppData, "ENC4SAT")
            };

            // patterns to find the correct config file.
            foreach (var b in bases)
            {
                if (!Directory.Exists(b))
                {
                    Log("not found config base dir: " + b);
                    continue;
                }

                Log("searching: " + b);

                var configCandidates = Directory.EnumerateFiles(b, "user.config", SearchOption.AllDirectories)
                    .Union(Directory.EnumerateFiles(b, "ENC4SAT.exe.config", SearchOption.AllDirectories));
                foreach (var config in configCandidates)
                {
                    // Only accept config files that hold the ENC4SAT settings section.
                    if (File.ReadAllText(config).Contains("<ENC4SAT.Properties.Settings>"))
                    {
                        Log("enc4sat config file: " + config);
                        yield return config;
                    }
                }
            }
        }

        private IEnumerable<string> CacheDirsInIsolatedStorage()
        {
            // Apparently the Enc4sat will not store the configured path in the config file on first use.
            // Instead it uses the windows "IsolatedStorage" in an undocumented manner.
            // So we try to discover the cache dir in the isolatedStorage.

            var directoryCandidates = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
            };

            // Each app-data root is checked for its own IsolatedStorage folder, and all Cache
            // folders found under each existing one are passed on.
            foreach (var d in directoryCandidates)
            {
                var isolatedStorage = Path.Combine(d, "IsolatedStorage");
                var exists = Directory.Exists(isolatedStorage);
                Log($"possible isolated storage: {isolatedStorage} exists={exists}");
                if (exists)
                {
                    foreach (var dir in FindCacheDirs(isolatedStorage))
                    {
                        Log($"cache dir in isolated storage: {dir}");
                        yield return dir;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree depth-first with an explicit stack instead of recursion. It collects
        /// every folder named Cache at any depth, compared without regard to case. The list is
        /// built eagerly, so the whole tree is scanned before the first result is returned.
        /// </summary>
        private IEnumerable<string> FindCacheDirs(string root)
        {
            var found = new List<string>();
            var pending = new Stack<string>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                try
                {
                    foreach (var sub in Directory.GetDirectories(current))
                    {
                        if (string.Equals(Path.GetFileName(sub), "Cache", StringComparison.OrdinalIgnoreCase))
                            found.Add(sub);
                        // Matching folders are pushed as well, so a Cache folder nested inside
                        // another Cache folder is also found.
                        pending.Push(sub);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // Only access-denied folders are skipped this way; their subtrees stay
                    // unsearched and the walk goes on with the rest.
                    Log("cannot read dir: " + current);
                }
            }
            return found;
        }
    }
}
