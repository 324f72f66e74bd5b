/*
 * Contract for reading host facts one call at a time: screen size, Windows and .NET versions,
 * platform, machine and user names, architecture, free disk space, PDF software and MIME info, and
 * the Internet Explorer version.
 */
using System;

namespace Chartplanner.Manager.SupportManager.Controller.OS.Functions
{
    public interface IOperatingSystemFunctions
    {
        ValueTuple<int, int> GetPrimaryScreenSize();

        Version GetWindowsVersion();

        string GetOperatinSystem();

        Version GetDotNetVersion();

        PlatformID GetPlatformID();

        string GetMachineName();

        string GetUserName();

        string GetOSArchitecture();

        long GetAvailableHarddiskSpace();

        string GetPdfSoftware();

        string GetPdfMimeInfo();

        string InternetExplorerVersion();
    }
}
