/*
 * Contract for storing the latest Chartplanner version, with optional progress reporting through a
 * reader.
 */
using Chartplanner.BackgroundTasks;
using System;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public interface IUpdateChartplannerSw
    {
        void Update(Version latestChartplannerVersionFromDbUpdate, IProgressReader progressReporter = null);
    }
}
