/*
 * Contract for a route export that takes no arguments, so the caller supplies neither a route nor
 * a path.
 */
namespace Chartplanner.Manager.FileManager.RouteFileManager
{
    public interface IExportRoute
    {
        void Export();
    }
}
