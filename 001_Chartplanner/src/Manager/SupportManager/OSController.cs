/*
 * Collects operating system, machine, user, screen, disk, PDF handler, browser and .NET details
 * into one OperatinSystemInformation object, calling the matching function for each field. Nothing
 * is cached, so each call queries everything again.
 */
using Chartplanner.Manager.SupportManager.Controller.OS.Functions;

namespace Chartplanner.Manager.SupportManager
{
    internal class OSController : IOSController
    {
        public OperatinSystemInformation GetOperatingSystemInformation()
        {
            // SystemDiagnosticsFunctions.OperatingSystem builds a new OperatingSystemFunctions on
            // each read, so this call gets a fresh one.
            IOperatingSystemFunctions functions = new SystemDiagnosticsFunctions().OperatingSystem;
            return new OperatinSystemInformation()
            {
                platFormId = functions.GetPlatformID(),
                Architecture = functions.GetOSArchitecture(),
                OperatingSystem = functions.GetOperatinSystem(),
                WindowsVersion = functions.GetWindowsVersion(),
                MachineName = functions.GetMachineName(),
                Username = functions.GetUserName(),
                ScreenSize = functions.GetPrimaryScreenSize(),
                HardDiskSpace = functions.GetAvailableHarddiskSpace(),
                PDFApplication = functions.GetPdfSoftware(),
                PDFMimeInfo = functions.GetPdfMimeInfo(),
                InternetExplorerVersion = functions.InternetExplorerVersion(),
                DotNetVersion = functions.GetDotNetVersion()
            };

        }
    }
}
