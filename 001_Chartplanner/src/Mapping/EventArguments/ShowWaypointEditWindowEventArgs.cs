/*
 * Pairs a WaypointVisual with an IMainModel as read-only data; unlike the other argument classes
 * here, it does not derive from EventArgs.
 */
using ChartplannerMapping.Visuals;
using Chartplanner.Model;

namespace Chartplanner.Mapping.EventArguments
{
    public class ShowWaypointEditWindowEventArgs
    {
        public ShowWaypointEditWindowEventArgs(WaypointVisual waypointVisual, IMainModel mainModel)
        {
            WaypointVisual = waypointVisual;
            MainModel = mainModel;
        }

        public WaypointVisual WaypointVisual { get; }
        public IMainModel MainModel { get; }
    }
}
