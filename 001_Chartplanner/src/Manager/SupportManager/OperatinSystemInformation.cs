/*
 * Value struct of public fields holding one snapshot of host details, as returned by
 * IOSController; each of its twelve fields has a getter of the same type in
 * IOperatingSystemFunctions, running from screen size to hard disk space.
 */
using System;
using System.Windows;

namespace Chartplanner.Manager.SupportManager
{
    public struct OperatinSystemInformation
    {
        public ValueTuple<int, int> ScreenSize;
        public string OperatingSystem;
        public Version WindowsVersion;
        public Version DotNetVersion;
        public PlatformID platFormId;
        public string PDFApplication;
        public string PDFMimeInfo;
        public string InternetExplorerVersion;
        public string Architecture;
        public string MachineName;
        public string Username;
        public long HardDiskSpace;
    }
}
