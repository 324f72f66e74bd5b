using Chartplanner.Helper.Utils;
using Chartplanner.Manager.Logmanager;
using System.Diagnostics;

namespace Chartplanner.Manager.ChartplannerUpdateManager {

    /// <summary>
    /// Gives the version manager with the application logger.
    /// </summary>
    [DebuggerStepThrough]
    public class ChartplannerVersionFactory : BaseFactory
    {

        // note: no lazy init because every new instance will see the results of GetUpdateInformation()
        // else the restart menu request would not show the correct info in an update context

        /// <summary>
        /// Manager for Chartplanner versions
        /// </summary>
        public IChartplannerVersionManager ChartplannerVersionManager
        {
            get
            {
				return ServeInstance<IChartplannerVersionManager>(() => new ChartplannerVersionManager(new LoggingFactory().Controller.CpLogger));
            }
        }

    }
}
