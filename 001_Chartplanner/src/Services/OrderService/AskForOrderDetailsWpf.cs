/*
 * Shows the order window as a modal dialog and turns the options the window reports into a
 * response. The window's data context raises OrderOptionsSelected, and the handler here stores a
 * response in a field. TryAsk hands that field back only when the dialog closes with a true
 * result.
 */
namespace Chartplanner.Services.OrderService
{
    public class AskForOrderDetailsWpf : IAskForOrderDetails
    {
        /// <summary>
        /// Filled in by the event handler while the dialog is open; TryAsk reads it after
        /// ShowDialog returns.
        /// </summary>
        private AskForOrderDetailsResponse _askForOrderDetailsResponse;

        public bool TryAsk(AskForOrderDetailsRequest request, out AskForOrderDetailsResponse response)
        {
            Helper.Net.Check.Argument.IsNotNull(request, "request", "");
            response = null;

            var orderWindowDataContext = new OrderWindowDataContext(request.Publications);
            orderWindowDataContext.OrderOptionsSelected += OrderOptionsSelected;

            // ShowDialog returns a nullable bool, so closing or cancelling gives false or null,
            // which returns false with response left null.
            if (new OrderWindow(orderWindowDataContext).ShowDialog() == true)
            {
                response = _askForOrderDetailsResponse;
                return true;
            }

            return false;
        }

        private void OrderOptionsSelected(object sender, OrderOptionsSelectedEventArgs e)
        {
            _askForOrderDetailsResponse = new AskForOrderDetailsResponse
            {
                CommunicationOption = e.SelectedUpdateMethod,
                OrderReference = e.Orderreference,
                FleetManagerEmail = e.FleetManagerEmail,
                OrderType = e.OrderType,
                Publications = e.Publications,
                EncValidity = e.EncValidity,
                ArcsValidity = e.ArcsValidity,
                AdpValidity = e.AdpValidity,
                SendDirectlyToShip = e.SendDirectlyToShip
            };
        }
    }
}
