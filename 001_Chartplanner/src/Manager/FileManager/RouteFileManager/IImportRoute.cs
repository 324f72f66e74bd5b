/*
 * Contract for route import, with a flag for navigating to the charts tab that is true when
 * omitted.
 */
namespace Chartplanner.Manager.FileManager.RouteFileManager
{
    public interface IImportRoute
    {
        void Import(bool navigateToChartsTab = true);
    }
}
