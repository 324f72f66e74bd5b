/*
 * Ensures the order service is online, and returns no value.
 */
namespace Chartplanner.Services.OrderService
{
    public interface IPingOnlineOrderService
    {
        void EnsureIsOnline();
    }
}
