/*
 * Runs the 7-Zip command-line program to extract archives or to create and update them, reporting
 * progress while it runs. Extract and both Compress overloads only build an argument string and
 * pass it to DoTheZipping. DoTheZipping locates the executable, starts it with redirected output,
 * passes percentages parsed from standard output to an optional IProgressReader, waits for exit
 * and throws ProcessException on a nonzero exit code. The executable is looked up again on every
 * access to SevenZipExecutable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Chartplanner.BackgroundTasks;
using Dalmefen.Helpers.Net.Exceptions;
using Process = System.Diagnostics.Process;

namespace Dalmefen.Helpers.Utils.Zip
{
    public class ZevenZipCompressFiles
    {
        /// <summary>
        /// Captures the digits before a percent sign in the progress lines that -bsp1 enables; for
        /// example, a line containing "42%" yields 42.
        /// </summary>
        private readonly Regex progressRegex =
            new Regex(@"(?<p>[0-9]+)%");

        private string SevenZipExecutable
        {
            get
            {
                string root = Path.GetDirectoryName(
                                                     Assembly
                                                         .GetExecutingAssembly()
                                                         .Location
                                                    );
                // 7z.exe sits in the same folder as the executing assembly's file; where it does
                // not ship (Linux), the system's 7z (or Debian's 7zz) on the PATH is used.
                string sevenZipExe = root + @"\7z.exe";
                return File.Exists(sevenZipExe) ? sevenZipExe : FindOnPath("7z") ?? FindOnPath("7zz") ?? sevenZipExe;
            }
        }

        private static string FindOnPath(string name)
        {
            // Empty PATH entries are skipped, and the first directory that holds a file with
            // exactly this name wins. The result is null when no directory does or when PATH is
            // unset.
            return (Environment.GetEnvironmentVariable("PATH") ?? string.Empty)
                .Split(Path.PathSeparator)
                .Where(dir => dir.Length > 0)
                .Select(dir => Path.Combine(dir, name))
                .FirstOrDefault(File.Exists);
        }

        public void Extract(string zippedArchiveFile, string destinationDir,
                            IProgressReader pr = null
                           )
        {
            // x extracts with full paths and -y answers every prompt with yes. The archive name is
            // quoted with a trailing *, and the output directory follows -o with no space.
            string argString = $@" x -y ""{
                                           zippedArchiveFile
                                       }*"" -o""{
                                                    destinationDir
                                                }"" -bsp1";
            DoTheZipping(argString, pr);
        }

        public void Compress(
            int maxSizeInByte, string archiveName, string sourcePath,
            IProgressReader pr = null
        )
        {
            // u adds or updates files, -aoa overwrites existing files, -mmt enables multithreading
            // and -mx9 selects the highest level. A positive maxSizeInByte splits the archive into
            // volumes of that many bytes, set by the b suffix.
            string argString = maxSizeInByte > 0
                                   ? string.Format(
                                                   " u -v{0}b" +
                                                   " -aoa -mmt -mx9" +
                                                   " {1} {2} -bsp1",
                                                   maxSizeInByte, QuoteArgument(archiveName),
                                                   QuoteArgument(sourcePath)
                                                  )
                                   : " u" + " -aoa" + " -mmt" + " -mx9" + " " +
                                     QuoteArgument(archiveName) + " " + QuoteArgument(sourcePath) + " -bsp1";

            DoTheZipping(argString, pr);
        }

        public void Compress(
            int maxSizeInByte, string archiveName, string sourcePath,
            CompressionLevel compressionLevel, IProgressReader pr = null
        )
        {
            // Deleting the old archive first makes u build a new archive instead of merging into
            // an existing one.
            if (File.Exists(archiveName))
            {
                File.Delete(archiveName);
            }

            // Stays empty for any value not listed below, which leaves 7-Zip's default level in
            // effect.
            string level = "";
            switch (compressionLevel)
            {
                case CompressionLevel.NoCompression:
                level = "-mx0";
                break;
                case CompressionLevel.Fastest:
                level = "-mx1";
                break;
                case CompressionLevel.Fast:
                level = "-mx3";
                break;
                case CompressionLevel.Normal:
                level = "-mx5";
                break;
                case CompressionLevel.Maximum:
                level = "-mx7";
                break;
                case CompressionLevel.Ultra:
                level = "-mx9";
                break;
            }

            // The \* suffix puts the contents of sourcePath into the archive rather than the
            // folder itself, and -t7z forces the 7z format.
            string argString = maxSizeInByte > 0
                                   ? $" u -v{maxSizeInByte} -t7z" +
                                     $" -aoa -mmt {level}" +
                                     $" {QuoteArgument(archiveName)} {QuoteArgument(sourcePath, @"\*")}" +
                                     " -bsp1"
                                   : " u -t7z" + " -aoa" + " -mmt" + " " + level +
                                     " " + QuoteArgument(archiveName) + " " + QuoteArgument(sourcePath, @"\*") +
                                     " -bsp1";

            DoTheZipping(argString, pr);
        }

        private static string QuoteArgument(string value, string suffix = "")
        {
            // Strips any quotes already around the value so it is never double-quoted. For
            // example, "data" with the suffix \* becomes "data\*", and null becomes an empty
            // quoted argument.
            return "\"" + (value ?? string.Empty).Trim('"') + suffix + "\"";
        }

        private void DoTheZipping(string args, IProgressReader pr = null)
        {
            if (!File.Exists(SevenZipExecutable))
            {
                throw new FileNotFoundException(
                                                "The 7z.exe could not be found, " +
                                                "unable to continue."
                                               );

            }

            // UseShellExecute must be false for standard output and standard error to be
            // redirected.
            var proc =
                new Process
                {
                    StartInfo =
                    {
                        FileName = SevenZipExecutable, UseShellExecute = false,
                        Arguments = args, CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    }
                };
            try
            {
                DataReceivedEventHandler outputHandler = null;
                if (pr != null)
                {
                    outputHandler = new
                        DataReceivedEventHandler((sender, e) =>
                    {
                        // A null line signals the end of the output stream.
                        if (e.Data == null)
                        {
                            return;
                        }

                        Match match = progressRegex.Match(e.Data);
                        int pc;
                        if (match.Success &&
                            int.TryParse(match.Groups["p"].Value, out pc))
                        {
                            pr.SetPercentageCompleted(pc);
                        }
                        else
                        {
                            // A line without a percentage leaves the last percentage as it is and
                            // shows a waiting message instead.
                            pr.SetMessage("Waiting for 7z to finish");
                        }
                    });
                    proc.OutputDataReceived += outputHandler;
                }

                proc.Start();
                proc.BeginOutputReadLine();
                var errorTask = proc.StandardError.ReadToEndAsync();
                // The parameterless WaitForExit also waits until asynchronous output handling has
                // finished, so no progress callback fires after the handler is removed.
                proc.WaitForExit();
                if (outputHandler != null)
                {
                    proc.OutputDataReceived -= outputHandler;
                }
                // stderr is read concurrently and collected once the process has exited.
                ValidateExitCode(proc, errorTask.Result);
            }
            finally
            {
                proc?.Dispose();
            }
        }

        private void ValidateExitCode(Process proc, string errorOutput)
        {
            // Any nonzero exit code throws, and the exception message includes the collected
            // standard error text.
            if (proc.ExitCode != 0)
            {
                throw new ProcessException(
                                           $"Exit code: {proc.ExitCode}. With error {errorOutput}"
                                          );
            }
        }
    }
}
