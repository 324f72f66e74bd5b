/*
 * Route file contract: check whether a file fits, import it as an IRoute, or export an IRoute to a
 * file name.
 */
using Chartplanner.Model;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Manager.RouteImportExport
{
    internal interface IRouteProvider
    {
        bool CheckFile(string fileName);

        IRoute Import(string fileName);

        void Export(IRoute route, string fileName);
    }
}
