

/*
 * Asks the user, through a modal window, which NtmCommunicationOption to use for an NtM update.
 * The handler on the data context's UpdateMethodSelected event stores the choice in a field while
 * the dialog is open. TryAsk returns that stored response only when ShowDialog yields true.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public class AskForNtmUpdateMethod : IAskForNtmUpdateMethod
    {
        private AskForNtmUpdateMethodResponse _AskForUpdateMethodResponse;

        public bool TryAsk(out AskForNtmUpdateMethodResponse response)
        {
            response = null;
            var context = new NtmUpdateMethodDataContext();
            context.UpdateMethodSelected += new System.EventHandler<NtmUpdateMethodDataContext.NtmUpdateMethodSelectedEventArgs>(UpdateMethodSelected);
            // A false or null dialog result gives false and leaves response null.
            if (new NtmUpdateMethodWindow(context).ShowDialog() == true)
            {
                response = _AskForUpdateMethodResponse;
                return true;
            }
            return false;
        }

        private void UpdateMethodSelected(object sender, NtmUpdateMethodDataContext.NtmUpdateMethodSelectedEventArgs e)
        {
            _AskForUpdateMethodResponse = new AskForNtmUpdateMethodResponse
            {
                CommunicationOption = e.SelectedUpdateMethod
            };
        }
    }
}
