/*
 * Carries the publications to show in the order details dialog.
 */
using System.Collections.Generic;

using Chartplanner.Model;

namespace Chartplanner.Services.OrderService
{
    public class AskForOrderDetailsRequest
    {
        public List<Publication> Publications { get; set; }
    }
}
