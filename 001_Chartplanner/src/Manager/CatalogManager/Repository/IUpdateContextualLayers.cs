/*
 * Applies a batch of contextual layers from the catalog; the progress reader may be omitted.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager.DomainEntities;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public interface IUpdateContextualLayers
    {
        void Update(ContextualLayer[] contextualLayers, IProgressReader progressReporter = null);
    }
}
