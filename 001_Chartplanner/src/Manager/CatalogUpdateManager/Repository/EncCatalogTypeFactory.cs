/*
 * Hands out an IEncCatalogType through BaseFactory.ServeInstance, building an EncCatalogType when
 * ServeInstance needs a new one.
 */
using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager.CatalogUpdateManager.Repository
{
    public class EncCatalogTypeFactory : BaseFactory
    {
        public IEncCatalogType EncCatalogType => ServeInstance(() => { return new EncCatalogType(); });
    }
}
