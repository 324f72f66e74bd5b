/*
 * Exposes one shared IEncMonitor, obtained through the base factory's ServeInstance with an
 * EncMonitor constructor.
 */
using System.Diagnostics;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    [DebuggerStepThrough]
    class EncFactory : Chartplanner.Helper.Utils.BaseFactory
    {
        public static IEncMonitor EncMonitor = ServeInstance<IEncMonitor>(() => new EncMonitor());
    }
}
