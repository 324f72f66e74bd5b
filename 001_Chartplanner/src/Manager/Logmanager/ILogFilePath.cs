/*
 * Contract with a single Get call that returns the log file path as a string.
 */
namespace Chartplanner.Manager.Logmanager
{
    public interface ILogFilePath
    {
        string Get();
    }
}
