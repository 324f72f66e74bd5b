/*
 * Carries the publications that an order run starts from.
 */
using System.Collections.Generic;

using Chartplanner.Model;

namespace Chartplanner.Services.OrderService
{
    public class SendOrderManagerRequest
    {
        public List<Publication> Publications { get; set; }
    }
}
