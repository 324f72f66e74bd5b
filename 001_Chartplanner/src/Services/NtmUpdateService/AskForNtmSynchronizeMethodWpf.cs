

/*
 * Opens a modal window where the user picks how NtM data is synchronized, and returns the chosen
 * CommunicationOption. TryAsk subscribes SynchronizeMethodSelected to the data context before
 * showing the window, so the selection event fills _AskForUpdateMethodResponse while the dialog is
 * open. That stored response is read only after the dialog closes.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public class AskForNtmSynchronizeMethodWpf : IAskForNtmSynchronizeMethod
    {
        private AskForNtmSynchronizeMethodResponse _AskForUpdateMethodResponse;

        public bool TryAsk(out AskForNtmSynchronizeMethodResponse response)
        {
            response = null;
            var context = new NtmSynchronizeMethodDataContext();
            context.SynchronizeMethodSelected += new System.EventHandler<NtmSynchronizeMethodDataContext.NtmSynchronizeMethodSelectedEventArgs>(SynchronizeMethodSelected);
            // ShowDialog returns bool?, and only true counts as accepted; false or null leave
            // response null and make TryAsk return false.
            if (new NtmSynchronizeMethodWindow(context).ShowDialog() == true)
            {
                response = _AskForUpdateMethodResponse;
                return true;
            }
            return false;
        }

        private void SynchronizeMethodSelected(object sender, NtmSynchronizeMethodDataContext.NtmSynchronizeMethodSelectedEventArgs e)
        {
            _AskForUpdateMethodResponse = new AskForNtmSynchronizeMethodResponse
                {
                    CommunicationOption = e.SelectedUpdateMethod
                };
        }
    }
}
