/*
 * Contract for synchronising stored WMS layers with an incoming array, with optional progress
 * reporting.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager.DomainEntities;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public interface IUpdateWmsLayers
    {
        void Update(WmsLayer[] wmsLayers, IProgressReader progressReporter = null);
    }
}
