using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Manager.CatalogManager.Controller
{
    public class ConfirmSwitchOverToAnotherCatalogType : IConfirmSwitchOverToAnotherCatalogType
    {
        /// <summary>
        /// Returns true only when the user answers Yes.
        /// </summary>
        public bool Confirm(string message)
        {
            var result = new UserInteractionFactory().AskUser;
            var ok = result.Question("Confirm", message, false, false);
            return ok == DialogResultEnum.Yes;
        }
    }
}
