/*
 * Builds the paths of NtM data below the storage root: the NTM folder, the in-force T&P XML and
 * KML files, per-package folders for download parts, and the list of weekly update folders.
 * Reading NtmFolderPath, and so every path built from it, creates the NTM folder if it is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Chartplanner.Storage.Locations
{
    public class NtmLocations
    {
        private const string ntmFolderName   = "NTM";
        private const string tenpFile        = "tenp.xml";
        private const string tenpKmlFile     = "tenp.kml";
        private const string partsFolderName = "parts";

        public static string FullNtmFolderPath
        {
            get { return Path.Combine(IO.StorageRootPath, NtmFolderPath); }
        }

        /// <summary>
        /// Relative to the storage root; reading it creates the folder as a side effect.
        /// </summary>
        private static string NtmFolderPath
        {
            get
            {
                IO.CreateDirectoryIfNotExists(ntmFolderName);
                return ntmFolderName;
            }
        }

        /// <summary>
        /// Stays relative, unlike the other paths here, and the stylesheets folder itself is not
        /// created.
        /// </summary>
        public static string StylesheetFolder
        {
            get { return Path.Combine(NtmFolderPath, "stylesheets"); }
        }

        public static string TandPInforceFile
        {
            get
            {
                return Path.Combine(FullNtmFolderPath, tenpFile);
            }
        }

        public static string TandPInforceKmlFile
        {
            get
            {
                return Path.Combine(FullNtmFolderPath, tenpKmlFile);
            }
        }

        public static string GetPartsFolder(string fullNameOfNtmPartFile)
        {
            // Named after the part file without its last extension, so pkg.ntm.003 gives
            // NTM\parts\pkg.ntm and all parts of one package share a folder. CreateDirectory makes
            // missing levels and accepts an existing folder.
            var retVal = Path.Combine(FullNtmFolderPath, partsFolderName, Path.GetFileNameWithoutExtension(fullNameOfNtmPartFile));
            System.IO.Directory.CreateDirectory(retVal);
            return retVal;
        }

        /// <summary>
        /// Answer directory listing for weekly update entries
        /// </summary>
        public static IEnumerable<string> GetWeeklyNtmDirectories()
        {
            // Matches folders directly under NTM whose names start with "20" and returns just
            // their names, not full paths; no match gives an empty list.
            var currentWeeklyDirectories = System.IO.Directory.GetDirectories(FullNtmFolderPath, "20*");

            var directories = new List<String>();

            if (currentWeeklyDirectories.Length == 0)
            {
                return directories;
            }

            foreach (var directory in currentWeeklyDirectories)
            {
                directories.Add(Path.GetFileName(directory));
            }

            return directories;
        }
    }
}
