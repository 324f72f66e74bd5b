/*
 * Manager-level sending of an order from a manager request.
 */
namespace Chartplanner.Services.OrderService
{
    public interface ISendOrderManager
    {
        void Send(SendOrderManagerRequest request);
    }
}
