/*
 * Asks for order details based on a request, and false means none were given.
 */
namespace Chartplanner.Services.OrderService
{
    public interface IAskForOrderDetails
    {
        bool TryAsk(AskForOrderDetailsRequest request, out AskForOrderDetailsResponse response);
    }
}
