/*
 * Reports whether the e-NP Reader is installed and its file version. Both come from the "Path"
 * value under an HKLM key whose location depends on whether the OS is 64-bit, and every property
 * access reads the registry again.
 */
using System;
using Chartplanner.Helper.Utils.Registery;
using Microsoft.Win32;
using System.Diagnostics;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.ExternalSoftware.EnpSoftware
{
    public class EnpSoftwareDetails : IEnpSoftwareDetails
    {
        public string Path => GetRegistryKeyValue.Get(Registry.LocalMachine, REGISTRY_EnpReaderPath, "Path"); 

        public Version Version => GetVersion();
        public bool IsInstalled => !string.IsNullOrEmpty(Path);

        #region private methods

        /// <summary>
        /// Returns null when no path is registered. Returns Version 0.0, and logs the path and raw
        /// string, when the file version cannot be read or parsed, for example when the file is
        /// missing.
        /// </summary>
        private Version GetVersion()
        {
            var exePath = GetRegistryKeyValue.Get(Registry.LocalMachine, REGISTRY_EnpReaderPath, "Path");

            if (string.IsNullOrEmpty(exePath))
                return null;

            string fileVersion = null;
            try
            {
                fileVersion = FileVersionInfo.GetVersionInfo(exePath).FileVersion;
                return new Version(fileVersion);
            }
            catch (Exception)
            {
                var loggingFactory = new LoggingFactory();
                loggingFactory.Controller.CpLogger.Log($"EnpSoftwareManager cannot parse the fileVersion '{fileVersion}' of '{exePath}'");
                return new Version("0.0");
            }
        }

        #endregion

        /// <summary>
        /// Chosen once at type initialisation; the WOW6432Node branch holds the 32-bit registry
        /// view.
        /// </summary>
        public static string REGISTRY_EnpReaderPath = Environment.Is64BitOperatingSystem
            ? @"SOFTWARE\WOW6432Node\UKHO\e-NP Reader"
            : @"SOFTWARE\UKHO\e-NP Reader";
    }
}
