/*
 * Sends one order built from the given request.
 */
namespace Chartplanner.Services.OrderService
{
    public interface ISendOrder
    {
        void Send(SendOrderRequest request);
    }
}
