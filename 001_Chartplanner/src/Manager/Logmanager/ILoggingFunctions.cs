/*
 * Exposes an ILogFilePath through a read-only property, which callers use to locate the log file.
 */
namespace Chartplanner.Manager.Logmanager
{
    public interface ILoggingFunctions
    {
        ILogFilePath LogFilePath { get; }
    }
}
