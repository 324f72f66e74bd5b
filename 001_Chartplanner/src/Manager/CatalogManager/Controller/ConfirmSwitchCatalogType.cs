/*
 * Approves every switch request without asking, returning true whatever the message.
 */
namespace Chartplanner.Manager.CatalogManager.Controller
{
    public class ConfirmSwitchCatalogType : IConfirmSwitchOverToAnotherCatalogType
    {
        public bool Confirm(string message)
        {
            return true;
        }
    }
}
