

/*
 * Shows a modal window where the user picks an NtM week and year together with a communication
 * option. The data context raises an event, named UpdateMethodSelected although it carries
 * WeekNumberSelectedEventArgs. The handler copies week, year and option into a response field,
 * which TryAsk returns once the dialog is accepted.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public class AskForNtmWeekNumberWpf : IAskForWeekNumber
    {
        private AskForNtmWeekNumberResponse _askForWeekNumberResponse;

        public bool TryAsk(out AskForNtmWeekNumberResponse response)
        {
            response = null;
            var context = new AskForNtmWeekNumberDataContext();
            context.UpdateMethodSelected += new System.EventHandler<AskForNtmWeekNumberDataContext.WeekNumberSelectedEventArgs>(UpdateMethodSelected);
            // Only a true dialog result returns the stored response; otherwise response stays null
            // and the result is false.
            if (new WindowAskForWeekNumber(context).ShowDialog() == true)
            {
                response = _askForWeekNumberResponse;
                return true;
            }
            return false;
        }

        private void UpdateMethodSelected(object sender, AskForNtmWeekNumberDataContext.WeekNumberSelectedEventArgs e)
        {
            _askForWeekNumberResponse = new AskForNtmWeekNumberResponse
                {
                    WeekNumber = e.UpdateWeek,
                    YearNumber = e.UpdateYear,
                    CommunicationOption = e.CommunicationOption
                };
        }
    }
}
