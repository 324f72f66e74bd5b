/*
 * Applies a batch of third-party software versions, with optional progress reporting.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager.DomainEntities;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public interface IUpdateThirdPartySw
    {
        void Update(ThirdPartySwVersion[] thirdPartySwVersions, IProgressReader progressReporter = null);
    }
}
