/*
 * Resolves the root directory for Chartplanner data and offers helpers that work relative to it.
 * StorageRootPath first honours a per-thread test override, then a cached value. Otherwise it
 * reads DataPath.txt from a config folder near the installation: no path means Windows isolated
 * storage, one path is used as is, and several let the user choose in a window. Tests bracket
 * their work with OverrideStorageRootForTest and CleanupStorageRootForTest. The obsolete helpers
 * root their names at StorageRootPath, so their first call can run the whole resolution, including
 * the window.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Chartplanner.Helper.Utils;
using Chartplanner.Windows;
using Dalmefen.IsolatedStorage;

namespace Chartplanner.Storage
{
    public static class IO
    {
        /// <summary>
        /// Per-thread, so an override is seen only on the thread that set it, and tests on other
        /// threads keep their own roots.
        /// </summary>
        private static readonly ThreadLocal<String> _testStorageRootPathOverride = new ThreadLocal<String>();
        /// <summary>
        /// Cached result of the config-file resolution, shared by all threads and set only after a
        /// successful lookup.
        /// </summary>
        private static          String              _staticStorageRootPath       = null;

        public static void OverrideStorageRootForTest()
        {
            // A second override on the same thread without a cleanup in between is refused, so one
            // test cannot replace another's root.
            if (_testStorageRootPathOverride.Value != null && !String.IsNullOrWhiteSpace(_testStorageRootPathOverride.Value))
            {
                throw new NotSupportedException("Cannot override storagerootpath while another override is still active (path=" + _testStorageRootPathOverride.Value + ")");
            }

            // Each override gets a fresh folder under %TEMP%\ChartplannerTests, with a random name
            // from GetRandomFileName.
            String path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ChartplannerTests", System.IO.Path.GetRandomFileName());
            Directory.CreateDirectory(path);

            _testStorageRootPathOverride.Value = path;

            Console.WriteLine($"OverrideStorageRootForTest created {_testStorageRootPathOverride.Value}");
        }

        /// <summary>
        /// Must follow OverrideStorageRootForTest on the same thread; it deletes the test root
        /// recursively and clears the override, so later reads fall back to the configured root.
        /// </summary>
        public static void CleanupStorageRootForTest()
        {
            if (_testStorageRootPathOverride.Value == null || String.IsNullOrWhiteSpace(_testStorageRootPathOverride.Value))
            {
                throw new NotSupportedException("Cannot cleanup storagerootpath when it was not overridden");
            }

            if (Directory.Exists(_testStorageRootPathOverride.Value))
            {
                Directory.Delete(_testStorageRootPathOverride.Value, recursive: true);
                Console.WriteLine($"Deleted {_testStorageRootPathOverride.Value}");
            }

            _testStorageRootPathOverride.Value = null;
        }


        public static String StorageRootPathHash
        {
            get
            {
                using (var md5 = MD5.Create())
                {
                    // MD5 gives 16 bytes, which BitConverter renders as dash-separated pairs;
                    // removing the dashes leaves 32 uppercase hex characters. The hash follows
                    // whichever root is active, including a test override.
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(StorageRootPath))).Replace("-", String.Empty);
                }
            }
        }

        public static String StorageRootPath
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(_testStorageRootPathOverride.Value))
                {
                    return _testStorageRootPathOverride.Value;
                }

                // Resolution runs only while nothing is cached, and a failed attempt caches
                // nothing, so the next read tries again.
                if (String.IsNullOrEmpty(_staticStorageRootPath))
                {
                    try
                    {
                        String storagePath = String.Empty;
                        // The config folder lies two levels above the directory of the executing
                        // assembly.
                        String configDir   = @"..\..\Dalmefen-Chartplanner-config";
                        String configFile  = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), configDir, "DataPath.txt");
                        // A missing DataPath.txt, and its folder if needed, is created empty,
                        // which leads to isolated storage below.
                        if (!File.Exists(configFile))
                        {
                            if (!Directory.Exists(Path.GetDirectoryName(configFile)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(configFile));
                            }

                            File.WriteAllText(configFile, String.Empty);
                        }

                        // Lines whose first character is '#' and blank lines are dropped; each
                        // remaining line is trimmed and counts as one candidate path.
                        var pathsInConfigFile = File
                                                .ReadAllLines(configFile)
                                                .Where(x => !x.StartsWith("#") && !String.IsNullOrWhiteSpace(x))
                                                .Select(line => line.Trim()).ToList();
                        // With no configured path, the isolated storage directory is used, and its
                        // permissions are set if it is still empty.
                        if (pathsInConfigFile.Count == 0)
                        {
                            storagePath = IsolatedStorageDirectory.DirectoryName;
                            SetFilePermissionsInNewStorage(storagePath);
                        }

                        if (pathsInConfigFile.Count == 1)
                        {
                            storagePath = pathsInConfigFile[0];
                        }

                        if (pathsInConfigFile.Count > 1)
                        {
                            // With several paths the user picks one in a window; declining throws
                            // DataPathException.
                            storagePath = ChooseDataPath(pathsInConfigFile);
                        }

                        // All three branches meet here, so a configured or chosen path that is
                        // missing is reported with the config file's location.
                        if (!Directory.Exists(storagePath))
                        {
                            throw new DataPathException($"The datapath '{storagePath}' does not exist, or is inaccessible. Specify another directory in the config file '{configFile}' or remove the file to use 'Windows Isolated Storage'");
                        }

                        _staticStorageRootPath = storagePath;
                    }
                    catch (Exception e) when (!(e is DataPathException))
                    {
                        throw new DataPathException("No datapath", e);
                    }
                }

                return _staticStorageRootPath;
            }
        }

        // A method of its own, so the window's assembly is loaded only when a choice is asked.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static String ChooseDataPath(System.Collections.Generic.List<String> pathsInConfigFile)
        {
            var chooseDataPathWindow = new ChooseDataPathWindow(pathsInConfigFile);
            // A false result ends resolution with DataPathException, which the caller's filter
            // rethrows unwrapped.
            if (!chooseDataPathWindow.ShowDialog().Value)
                throw new DataPathException("No datapath was selected");
            return chooseDataPathWindow.SelectedPath;
        }

        /// <summary>
        /// Writes two batch files into dir, overwriting existing ones. Both use %~dp0, so they act
        /// on the folder that contains the script, and both log to %TEMP% and open the log in
        /// Notepad. The first grants Modify recursively to S-1-1-0, the well-known Everyone SID.
        /// The second clears read-only flags on all files below.
        /// </summary>
        public static void CreateRepairScripts(string dir)
        {
            string chartplannerDatapathFixpermissionsCmd = Path.Combine(dir, "ChartplannerDatapathFixPermissions.cmd");
            File.WriteAllText(chartplannerDatapathFixpermissionsCmd,
                              @"@echo off
echo This script (by Dalmefen) will fix the file permissions in this Chartplanner datapath.
rem by granting modify permissions recursively to everyone.
echo This can take several minutes. Please be patient.
echo Note: First exit Chartplanner before continuing this script.
echo Press enter to start the fix ...
pause > nul
echo Working on it ...
echo icacls > %TEMP%\ChartplannerDatapathFixPermissions.log
icacls %~dp0 /grant *S-1-1-0:(CI)(OI)M /t /inheritancelevel:e /c >> %TEMP%\ChartplannerDatapathFixPermissions.log 2>>&1 
echo Done. Please check the log to see if there were any errors.
echo In case of errors, consider rerunning the script, as an administrator.
echo Press enter to see the log file now ...
echo done >> %TEMP%\ChartplannerDatapathFixPermissions.log
pause > nul
notepad %TEMP%\ChartplannerDatapathFixPermissions.log
");


            var chartplannerDatapathFixreadonlyflagsCmd = Path.Combine(dir, "ChartplannerDatapathFixReadOnlyFlags.cmd");
            File.WriteAllText(chartplannerDatapathFixreadonlyflagsCmd,
                              @"@echo off
echo This script (by Dalmefen) will remove any read-only flags from the files in this Chartplanner datapath.
echo This can take several minutes. Please be patient.
echo Note: First exit Chartplanner before continuing this script.
echo Press enter to start the fix ...
pause > nul
echo Working on it ...
echo attrib > %TEMP%\ChartplannerDatapathFixReadOnlyFlags.log
attrib -r %~dp0\*.* /s >> %TEMP%\ChartplannerDatapathFixReadOnlyFlags.log 2>>&1 
echo Done. Please check the log to see if there were any errors.
echo In case of errors, consider rerunning the script, as an administrator.
echo Press enter to see the log file now ...
echo done >> %TEMP%\ChartplannerDatapathFixReadOnlyFlags.log
pause > nul
notepad %TEMP%\ChartplannerDatapathFixReadOnlyFlags.log
");
        }


        /// <summary>
        /// Set file permissions for empty directory tree.
        /// Needed because files that are lazily created later
        /// inherit from this directory creation.
        /// Not needed for un-empty directories, because then the
        /// sub-directories and files have already existing permissions.
        /// </summary>
        public static void SetFilePermissionsInNewStorage(string dirName)
        { 
            // Any entry at all, file or folder, leaves the permissions untouched.
            if (!Directory.EnumerateFileSystemEntries(dirName).Any())
            {
                // World group
                var everyoneAccount = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                // Get current accessDirectoryControl
                DirectorySecurity directoryAccessControl = Directory.GetAccessControl(dirName);

                // Modify allows reading, writing, running and deleting, but not changing
                // permissions or ownership. ObjectInherit plus ContainerInherit with no
                // propagation limit carries the rule to files and subfolders at every depth.
                FileSystemAccessRule rule = new FileSystemAccessRule(everyoneAccount,
                                                                     FileSystemRights.Modify,
                                                                     InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                                                                     PropagationFlags.None,
                                                                     AccessControlType.Allow);
                // The rule is added to the rules read above, so existing entries are kept; it
                // takes effect only with SetAccessControl.
                directoryAccessControl.AddAccessRule(rule);
                Directory.SetAccessControl(dirName, directoryAccessControl);
            }
        }

        /// <summary>
        /// Each obsolete helper below maps its relative name through PathUtils.VerySpecialCombine
        /// and roots it at StorageRootPath.
        /// </summary>
        [Obsolete]
        public static Boolean FileExists(String relativeFilename)
        {
            return File.Exists(Path.Combine(StorageRootPath,
                                            PathUtils.VerySpecialCombine(relativeFilename)));
        }


        [Obsolete]
        public static String FileRead(String relativeFilename)
        {
            return File.ReadAllText(Path.Combine(StorageRootPath,
                                                 PathUtils.VerySpecialCombine(relativeFilename)));
        }


        [Obsolete]
        public static String[] GetFileNames(String relativePathname, String searchPattern)
        {
            var            retVal           = new String[0];
            String         fullRelFolderPath = Path.Combine(StorageRootPath, PathUtils.VerySpecialCombine(relativePathname));
            // A missing folder gives an empty array rather than an exception.
            if (!Directory.Exists(fullRelFolderPath)) { return retVal; }

            var            fileNames         = Directory.GetFiles(fullRelFolderPath, searchPattern);
            retVal = new String[fileNames.Length];
            for (int i = 0; i < retVal.Length; i++)
            {
                retVal[i] = fileNames[i].Substring(fileNames[i].LastIndexOf('\\') + 1);
            }
            return retVal;
        }


        [Obsolete]
        public static void CreateDirectoryIfNotExists(String relativePathname)
        {
            if (Path.IsPathRooted(relativePathname))
            {
                throw new ArgumentException("path is rooted: " + relativePathname);
            }

            var path = Path.Combine(StorageRootPath,
                                    PathUtils.VerySpecialCombine(relativePathname));
            if (!Directory.Exists(path))          // CreateDirectory does no error when exists (=fast)
            {
                Directory.CreateDirectory(path);
            }
        }


        [Obsolete]
        public static Boolean DirectoryExists(String relativePathname)
        {
            return Directory.Exists(Path.Combine(StorageRootPath,
                                                 PathUtils.VerySpecialCombine(relativePathname)));
        }
    }
}
