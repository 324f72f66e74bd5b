/*
 * Tells a real order apart from a request for a quotation.
 */
namespace Chartplanner.Services.OrderService
{
    public enum OrderType
    {
        Order,
        Quotation
    }
}
