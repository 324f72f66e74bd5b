/*
 * Hands out the order-related services and picks the sender for a chosen communication channel.
 * The service properties go through the inherited ServeInstance with a creation delegate, while
 * GetOrderController builds a new sender on each call.
 */
using System;
using Chartplanner.Helper.Utils;
using Chartplanner.Manager;
using Chartplanner.OrderServiceReference;

namespace Chartplanner.Services.OrderService
{
    public class OrderFactory : BaseFactory
    {
        public ISendOrderManager SendOrderManager =>
            ServeInstance(() => new SendOrderManager());

        public IAskForOrderDetails AskForOrderDetails =>
            ServeInstance(() => new AskForOrderDetailsWpf());

        public IOrderService GetOrderService =>
            ServeInstance(() => new OrderServiceClient());

        public IPingOnlineOrderService PingOnlineOrderService => ServeInstance(() => new PingOnlineOrderService());

        public ISendOrder GetOrderController(CommunicationOption communicationOption)
        {
            switch (communicationOption)
            {
                case CommunicationOption.File:
                    return new SendFileOrder();
                case CommunicationOption.Email:
                    return new SendEmailOrder();
                case CommunicationOption.Online:
                    return new SendOnlineOrder();
                default:
                    // Any CommunicationOption other than File, Email or Online, such as an
                    // undefined cast value, ends here instead of returning null.
                    throw new ArgumentOutOfRangeException(nameof(communicationOption));
            }
        }

    }
}
