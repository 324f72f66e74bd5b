/*
 * RouteFactory returns a new Controller on each access, and Controller serves the route export and
 * import implementations through ServeInstance.
 */
using System.Windows;
using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager.FileManager.RouteFileManager
{
    public class RouteFactory
    {
        public Controller Controllers
        {
            get { return new Controller(); }
        }
    }
    
    public class Controller : BaseFactory
    {
        public IExportRoute ExportRoute
        {
            get { return ServeInstance(() => new ExportRoute()); }
        }

        public IImportRoute ImportRoute
        {
            get { return ServeInstance(() => new ImportRoute()); }
        }
    }
}
