/*
 * Asks the user a question titled "Confirm" with the given message text, and approves the switch
 * only when the dialog answer is Yes.
 */
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Manager.CatalogManager.Controller
{
    public class ConfirmSwitchOverToAnotherCatalogType : IConfirmSwitchOverToAnotherCatalogType
    {
        public bool Confirm(string message)
        {
            var askUser = new UserInteractionFactory().AskUser;
            var answer = askUser.Question("Confirm", message, false, false);
            return answer == DialogResultEnum.Yes;
        }
    }
}
