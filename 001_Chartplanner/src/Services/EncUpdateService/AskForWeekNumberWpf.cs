/*
 * Asks the user for a starting week, year and delivery channel through a modal dialog. TryAsk
 * builds a fresh data context, subscribes to its UpdateMethodSelected event, passes in the
 * publication count and shows the window. When the user picks a method, the event handler stores
 * the choice in a field. TryAsk returns that field only if ShowDialog returned true, and otherwise
 * returns false with a null response.
 */
namespace Chartplanner.Services.EncUpdateService
{
    public class AskForWeekNumberWpf : IAskForWeekNumber
    {
        /// <summary>
        /// Written only by UpdateMethodSelected. It stays set between TryAsk calls on the same
        /// instance.
        /// </summary>
        private AskForWeekNumberResponse _askForWeekNumberResponse;
        public bool TryAsk(out AskForWeekNumberResponse response, int numberOfPublicationsSelected)
        {
            response = null;
            var dataContext = new AskForWeekNumberDataContext();
            dataContext.UpdateMethodSelected += UpdateMethodSelected;
            dataContext.NumberOfPublicationsSelected = numberOfPublicationsSelected;
            var window = new WindowAskForWeekNumber(dataContext);
            // ShowDialog returns a nullable bool, so the comparison with true treats both false
            // and null as a cancel.
            var result = window.ShowDialog();
            if (result == true)
            {
                response = _askForWeekNumberResponse;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the event's method, week and year into a new response, replacing any earlier one.
        /// </summary>
        private void UpdateMethodSelected(object sender, AskForWeekNumberDataContext.WeekNumberSelectedEventArgs e)
        {
            _askForWeekNumberResponse = new AskForWeekNumberResponse
            {
                CommunicationOption = e.SelectedUpdateMethod,
                WeekNumber = e.UpdateCdWeek,
                YearNumber = e.UpdateCdYear
            };
        }
    }
}
