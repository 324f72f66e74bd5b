/*
 * Holds one process-wide, mutable debug setting that starts as NoDebugging.
 */
namespace Chartplanner
{
    public enum DebugMode
    {
        NoDebugging,
        InDebug
    }

    public static class ApplicationDebugMode
    {
        public static DebugMode DebugMode = DebugMode.NoDebugging;
    }
}
