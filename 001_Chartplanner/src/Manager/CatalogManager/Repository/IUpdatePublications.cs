/*
 * Applies a batch of publications. The switchingToOtherSupplier flag tells the update whether the
 * supplier is changing.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager.DomainEntities;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public interface IUpdatePublications
    {
        void Update(Publication[] publications, bool switchingToOtherSupplier, IProgressReader progressReporter = null);
    }
}
