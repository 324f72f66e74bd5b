/*
 * Writes program log lines to a file through Serilog. The Serilog logger is static, so every
 * CpLogger instance shares it. It is created on the first Log call, and CloseLogger disposes it so
 * that the next call creates a fresh one.
 */
using System;
using Chartplanner.Helper.Net;
using Serilog;
using Serilog.Core;

namespace Chartplanner.Manager.Logmanager
{
    class CpLogger : ICpLogger
    {
        private static Logger _logger;
        private Logger Logger => GetLogger();
        /// <summary>
        /// Each line holds the timestamp with milliseconds and UTC offset, then
        /// machine:process:thread in brackets, a three-letter level, the message, and any
        /// exception.
        /// </summary>
        private const string _outputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{MachineName}:{ProcessId}:{ThreadId}] [{Level:u3}] {Message:lj}{NewLine}{Exception}";

        private Logger GetLogger()
        {
            if (_logger == null)
            {
                var logFilePath = new LoggingFactory().Function.LogFilePath.Get();
                // Files do not roll by time. A file rolls at 1048576 bytes (1 MiB), up to 31 files
                // are kept, and shared lets several processes write to the same file.
                _logger = new LoggerConfiguration()
                    .Enrich.WithProcessId()
                    .Enrich.WithThreadId()
                    .Enrich.WithMachineName()
                    .WriteTo.File(
                        logFilePath,
                        rollingInterval: RollingInterval.Infinite,
                        outputTemplate: _outputTemplate,
                        fileSizeLimitBytes: 1048576,
                        retainedFileCountLimit: 31,
                        rollOnFileSizeLimit: true,
                        shared: true)
                    .CreateLogger();
            }
            return _logger;
        }

        public void CloseLogger()
        {
            if (_logger != null)
            {
                _logger.Dispose();
                _logger = null;
            }
        }

        public void Log(string value)
        {
            Logger.Information(value);
        }

        public void Log(Exception exception)
        {
            Logger.Error(exception.ExceptionToString());
        }
    }
}
