/*
 * Contract with a single Get call that returns the catalog type as a string.
 */
namespace Chartplanner.Manager.SupportManager.Controller.Chartplanner.Functions
{
    public interface IGetCatalogType
    {
        string Get();
    }
}
