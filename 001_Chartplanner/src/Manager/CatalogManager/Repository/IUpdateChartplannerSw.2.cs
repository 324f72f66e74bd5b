/*
 * Updates Chartplanner to the given version; progress reporting is optional.
 */
using System;
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public interface IUpdateChartplannerSw
    {
        void Update(Version latestChartplannerVersion, IProgressReader progressReporter = null);
    }
}
