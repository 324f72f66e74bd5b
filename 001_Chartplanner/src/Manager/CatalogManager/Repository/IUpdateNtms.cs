/*
 * Applies a batch of Ntm entries; a progress reader is optional.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager.DomainEntities;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public interface IUpdateNtms
    {
        void Update(Ntm[] ntms, IProgressReader progressReporter = null);
    }
}
