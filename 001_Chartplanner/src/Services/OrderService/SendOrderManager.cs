/*
 * Runs one order from start to finish: asks the user for order details, copies the answer into a
 * SendOrderRequest and hands it to the sender chosen for the selected communication channel. If
 * the user cancels the dialog, nothing is sent.
 */
using Chartplanner.Helper.Net;

namespace Chartplanner.Services.OrderService
{
    public class SendOrderManager : ISendOrderManager
    {
        public void Send(SendOrderManagerRequest request)
        {
	        Check.Argument.IsNotNull(request, "request", "");
	        var orderFactory = new OrderFactory();

            if (!orderFactory.AskForOrderDetails.TryAsk(new AskForOrderDetailsRequest { Publications = request.Publications }, out AskForOrderDetailsResponse response))
                return;

	        var orderRequest = new SendOrderRequest
	        {
		        CommunicationOption = response.CommunicationOption,
		        OrderReference = response.OrderReference,
		        FleetManagerEmail = response.FleetManagerEmail,
		        OrderType = response.OrderType,
		        Publications = response.Publications,
                EncValidity = response.EncValidity,
                ArcsValidity = response.ArcsValidity,
                AdpValidity = response.AdpValidity,
                SendDirectlyToShip = response.SendDirectlyToShip
	        };

	        // A new sender is created for each order, and an unknown channel throws from
	        // GetOrderController.
	        orderFactory.GetOrderController(response.CommunicationOption).Send(orderRequest);
        }
    }
}
