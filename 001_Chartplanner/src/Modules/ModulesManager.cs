using System.Collections.Generic;
using Chartplanner.Model;
using Chartplanner.Modules.Adp;
using Chartplanner.Modules.Arcs;
using Chartplanner.Modules.Chartplanner;
using Chartplanner.Modules.DBookshelf;
using Chartplanner.Modules.DLog;
using Chartplanner.Modules.DNtm;
using Chartplanner.Modules.Enc;
using Chartplanner.Modules.Enp;
using Chartplanner.Modules.PortPro;
using Chartplanner.Modules.VoyagePlanning;

namespace Chartplanner.Modules
{
    /// <summary>
    /// The modules of the start tab, made once and served as the same instances on every call, so
    /// that the installation wizard and the cards refresh the same objects.
    /// </summary>
    internal static class ModulesManager
    {
        private static readonly object _lock = new object();
        private static List<Module> _modules;

        public static IReadOnlyList<Module> GetModules(IMainModel mainModel)
        {
            lock (_lock)
            {
                if (_modules == null)
                {
                    _modules = new List<Module>
                    {
                        new ChartplannerModule(mainModel),
                        new AdpModule(),
                        new ArcsModule(mainModel),
                        new EncModule(),
                        new EnpModule(mainModel),
                        new DBookshelfModule(),
                        new DLogModule(),
                        new DNtmModule(),
                        new PortProModule(),
                        new VoyagePlanningModule()
                    };
                }

                return _modules;
            }
        }
    }
}
