/*
 * Exposes the current route check, an event carrying each newly dispatched check, and
 * cancellation.
 */
using System;

namespace Chartplanner.EncViewer.RouteChecks
{
    public interface IRouteCheckDispatcher : IDisposable
    {
        RouteCheck CurrentRouteCheck { get; }

        event EventHandler<RouteCheck> RouteCheckDispatched;

        void CancelOngoingTasks();
    }
}
