using System;
using System.IO;
using System.IO.Compression;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.Manager.SupportManager
{
    /// <summary>
    /// Writes the diagnostics report and the log file into one zip archive in the given folder and
    /// returns the archive's path.
    /// </summary>
    public class CreateDiagnosticsZipArchive : ICreateDiagnosticsZipArchive
    {
        public string Create(string path)
        {
            var zipPath = Path.Combine(path, $"ChartplannerDiagnostics_{DateTime.UtcNow:yyyyMMdd_HHmmss}.zip");
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                using (var report = new CreateDiagnosticsReport().Create())
                using (var entry = archive.CreateEntry("diagnostics.txt").Open())
                {
                    report.CopyTo(entry);
                }

                var logFile = new LoggingFactory().Function.LogFilePath.Get();
                if (File.Exists(logFile))
                {
                    // The log is shared with the running logger, so it is read without locking it.
                    using (var log = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var entry = archive.CreateEntry(Path.GetFileName(logFile)).Open())
                    {
                        log.CopyTo(entry);
                    }
                }
            }

            return zipPath;
        }
    }
}
