/*
 * Reports facts about the machine for diagnostics. Each method reads one value from the
 * Environment class, the WPF system parameters, the drive that holds storage, or the registry
 * through GetRegistryKeyValue.
 */
using System;
using System.IO;
using System.Windows;
using Chartplanner.Helper.Utils.Registery;
using Microsoft.Win32;

namespace Chartplanner.Manager.SupportManager.Controller.OS.Functions
{
    /// <summary>
    /// Facts of the operating system, read from the environment and the Windows registry.
    /// </summary>
    internal class OperatingSystemFunctions : IOperatingSystemFunctions
    {
        /// <summary>
        /// SystemParameters gives device-independent units, and the int cast drops any fraction.
        /// </summary>
        public ValueTuple<int, int> GetPrimaryScreenSize() => ((int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight);

        public Version GetWindowsVersion() => Environment.OSVersion.Version;

        public string GetOperatinSystem()
        {
            var productName = GetRegistryKeyValue.Get(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            // A missing or empty ProductName falls back to the runtime's OS version string.
            return string.IsNullOrEmpty(productName) ? Environment.OSVersion.VersionString : productName;
        }

        public Version GetDotNetVersion() => Environment.Version;

        public PlatformID GetPlatformID() => Environment.OSVersion.Platform;

        public string GetMachineName() => Environment.MachineName;

        public string GetUserName() => Environment.UserName;

        public string GetOSArchitecture() => Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";

        /// <summary>
        /// This is the free space of the drive root that holds storage, so "D:\Charts" gives "D:\".
        /// </summary>
        public long GetAvailableHarddiskSpace() => new DriveInfo(Path.GetPathRoot(Storage.IO.StorageRootPath)).AvailableFreeSpace;

        /// <summary>
        /// The empty value name reads the default value of the .pdf key, which is the name of the
        /// file type it is associated with.
        /// </summary>
        public string GetPdfSoftware() => GetRegistryKeyValue.Get(Registry.ClassesRoot, ".pdf", string.Empty);

        public string GetPdfMimeInfo() => GetRegistryKeyValue.Get(Registry.ClassesRoot, ".pdf", "Content Type");

        public string InternetExplorerVersion()
        {
            var version = GetRegistryKeyValue.Get(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "svcVersion");
            return string.IsNullOrEmpty(version) ? GetRegistryKeyValue.Get(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "Version") : version;
        }
    }
}
