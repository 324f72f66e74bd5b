/*
 * Formats a removable drive as FAT32 with a volume label chosen by format type, after label and
 * size prechecks. It runs an elevated, hidden cmd.exe whose output the shell redirects into a
 * temporary file, waits up to a minute, logs that output and the exit code, then reads the drive
 * list again to confirm the new label. The temporary file is deleted in every case.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Chartplanner.Helper.Utils.Formatter;
using Chartplanner.Manager.FormatManager.Enums;
using Chartplanner.Manager.FormatManager.Functions;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UsbManager;
using Chartplanner.Manager.UsbManager.Model;
using Chartplanner.Rtz;
using Chartplanner.Helper.Net;
using Chartplanner.Storage;
using Dalmefen.Helpers.Net.Exceptions;

namespace Chartplanner.Manager.FormatManager.Controllers
{
    public class FormatUsbStickController : IFormatUsbStickController
    {
        public void Format(FormatEnum format, UsbDriveInfo driveInfo)
        {
            // Name is the drive root such as "E:\", and its first character is used as the drive
            // letter below.
            if (string.IsNullOrEmpty(driveInfo.Name))
            {
                throw new Exception("The selected drive has no driveletter associated, unable to continue.");
            }

            var volumeLabel = new FormatMediaFactory().Functions.GetVolumeLabel.Get(format);
            var driveLetter = driveInfo.Name[0];

            
            // Precheck throws on an unsuitable label or drive size, so no format process is
            // started for a stick that does not qualify.
            new FormatMediaFactory().Functions.PrecheckUsb.Precheck(format, volumeLabel, driveInfo.TotalSize);

            var capFilePath = new TempPathFactory().TempPathController.GetTempFileName();

            try
            {
                // /C runs the command and exits; output and errors go to the capture file through
                // shell redirection, because the process's own streams cannot be redirected when
                // shell execution is used.
                string arguments = $"/C format {driveLetter}: /FS:FAT32 /V:{volumeLabel} /Q /X /Y > \"{capFilePath}\" 2>&1";

                // The "runas" verb requests elevation and needs UseShellExecute to be true, which
                // is why output is captured through the file instead of RedirectStandardOutput.
                var formatProcess = new ProcessStartInfo
                {
                    FileName = "CMD.exe",
                    UseShellExecute = true,
                    Arguments = arguments,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                new LoggingFactory().Controller.CpLogger.Log(
                    $"Usb format start ({arguments}) (current: name={driveInfo.Name} volumeLabel={driveInfo.VolumeLabel} driveFormat={driveInfo.DriveFormat} size={driveInfo.TotalSizeGB}GB)");

                var process = Process.Start(formatProcess);
                const int timeoutMsec = 60_000;
                // A run that has not ended within 60 seconds is reported as a timeout; the process
                // is not killed here.
                if (!process.WaitForExit(timeoutMsec))
                {
                    throw new ProcessException($"Timeout, the format-process did not finish within {timeoutMsec} msec; please wait and manually check the format results ({capFilePath})");
                }

                // A missing capture file is logged as empty output.
                string capFile = File.Exists(capFilePath) ? File.ReadAllText(capFilePath) : "";

                new LoggingFactory().Controller.CpLogger.Log(
                    $"Usb format command ended ({arguments}) (exitCode={process?.ExitCode}) (output='{capFile}')");

                if (process == null)
                {
                    throw new Exception("Format was unsuccesfull (cannot check exit code).");
                }

                // A non-zero exit code from cmd.exe is treated as a failed format.
                if (process.ExitCode != 0)
                {
                    throw new Exception("Format was unsuccesfull; formatting details have been logged");
                }

                //this cannot be replaced with an additional construction of updated driveinfo since this object is allready replaced due to format destroying it

                var driveInfoEnd = new UsbMangerFactory().StickFinder.GetUsbDrives().Where(s => s.Name[0] == driveLetter).Select(w => w.VolumeLabel).FirstOrDefault();
                // The drive is looked up again by letter; null means no ready removable drive with
                // that letter was found after the format.
                if (driveInfoEnd == null)
                {
                    throw new Exception("Usb drive not found after formatting; formatting details have been logged");
                }

                // The format counts as successful only when the new label matches the requested
                // one.
                if (driveInfoEnd != volumeLabel)
                {
                    throw new Exception($"Format was unsuccesfull: volumeLabel '{driveInfoEnd}' instead of '{volumeLabel}'; formatting details have been logged");
                }

                new LoggingFactory().Controller.CpLogger.Log("Usb formatted correctly");
            }
            finally
            {
                try
                {
                    // Cleanup errors are ignored so they cannot replace the result or the
                    // exception from the format itself.
                    capFilePath.DeleteIfExists();
                }
                catch
                {
                    //dont care
                }
            }
        }
    }
}
