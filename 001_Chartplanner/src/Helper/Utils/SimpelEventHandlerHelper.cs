/*
 * Holds only a delegate type for events whose handlers take no arguments and return nothing.
 */
namespace Chartplanner.Helper.Utils
{
    public class SimpelEventHandlerHelper
    {
        public delegate void SimpleEventHandler();
    }
}
