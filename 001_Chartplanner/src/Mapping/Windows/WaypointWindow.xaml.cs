/*
 * Opens an editing window for one waypoint and binds it to a new WaypointViewModel built from the
 * same four arguments.
 */
using System.Windows;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Model;
using Chartplanner.Windows;
using Chartplanner.Mapping.Data;

namespace Chartplanner.Mapping.Windows
{
    /// <summary>
    /// Interaction logic for WaypointWindow.xaml
    /// </summary>
    public partial class WaypointWindow : WindowBase
    {
        public WaypointWindow(IWaypoint waypoint,
                              IRoute route,
                              LegsManager legsManager,
                              MappingEventManager mappingEventManager)
        {
            // Application.Current can be null, and then Owner stays null and the window has no
            // owner.
            this.Owner = Application.Current?.MainWindow;
            InitializeComponent();
            this.DataContext = new WaypointViewModel(waypoint, route, legsManager, mappingEventManager);
        }
    }
}
