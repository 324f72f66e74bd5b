/*
 * Declines every switch request without asking, returning false whatever the message.
 */
namespace Chartplanner.Manager.CatalogManager.Controller
{
    public class DontSwitchCatalogType : IConfirmSwitchOverToAnotherCatalogType
    {
        public bool Confirm(string message)
        {
            return false;
        }
    }
}
