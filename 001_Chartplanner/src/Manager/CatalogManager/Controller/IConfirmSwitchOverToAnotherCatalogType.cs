/*
 * Asks for confirmation with a message; the bool is the answer.
 */
namespace Chartplanner.Manager.CatalogManager.Controller
{
    public interface IConfirmSwitchOverToAnotherCatalogType
    {
        bool Confirm(string message);
    }
}
