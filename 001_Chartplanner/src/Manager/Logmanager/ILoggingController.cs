/*
 * Exposes an ICpLogger through a read-only property, so callers reach the logger through this
 * controller.
 */
namespace Chartplanner.Manager.Logmanager
{
    public interface ILoggingController
    {
        ICpLogger CpLogger { get; }
    }
}
