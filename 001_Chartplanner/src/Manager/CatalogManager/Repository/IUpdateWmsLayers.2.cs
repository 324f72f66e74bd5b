/*
 * Applies a batch of WMS layers, with an optional progress reader.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager.DomainEntities;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public interface IUpdateWmsLayers
    {
        void Update(WmsLayer[] contextualLayers, IProgressReader progressReporter = null);
    }
}
