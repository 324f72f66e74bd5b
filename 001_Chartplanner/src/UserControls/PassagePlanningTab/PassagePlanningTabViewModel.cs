/*
 * Presents the main model's current route to the tab as a list of passage planning waypoints that
 * is computed again on each read. It listens to the main model for a route swap and to the route's
 * waypoint collection for changes. It also listens to each waypoint for position, leg type, speed
 * and turn radius changes. Each of these raises Waypoints and IsRouteEmpty, so the view reads
 * again and the list is rebuilt. _registeredWaypoints records which waypoints carry handlers, so a
 * reset can detach them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Chartplanner.Manager.PassagePlanning;
using Chartplanner.Model;
using Chartplanner.UserControls.Menus;
using Chartplanner.WpfUtils;

namespace Chartplanner.UserControls.PassagePlanningTab
{
    internal class PassagePlanningTabViewModel : ObservableBase
    {
        private readonly IMainModel _mainModel;
        /// <summary>
        /// The route whose waypoint collection currently has this view model's handler attached.
        /// </summary>
        private IRoute _route;

        public PassagePlanningTabViewModel(IMainModel mainModel)
        {
            _mainModel = mainModel;
            _mainModel.PropertyChanged += OnMainModelPropertyChanged;
            RegisterRoute(_mainModel.Route);
        }

        /// <summary>
        /// Each read builds a new menu view model, which subscribes to the route change monitor
        /// itself.
        /// </summary>
        public PassagePlanningTabMenuViewModel PassagePlanningTabMenuViewModel => new PassagePlanningTabMenuViewModel();

        /// <summary>
        /// This goes through Waypoints, so each read also rebuilds the whole waypoint list.
        /// </summary>
        public bool IsRouteEmpty => !Waypoints.Any();

        /// <summary>
        /// A new collection is returned on every read, so edits to it never reach the route.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PassagePlanningWaypoint> Waypoints => GetPassagePlanningWaypoints();

        /// <summary>
        /// All LegType values in declaration order, for a picker in the view.
        /// </summary>
        public List<LegType> LegTypes => Enum.GetValues(typeof(LegType)).Cast<LegType>().ToList();

        public ICommand OpenFileCommand => new RelayCommand(_ => OpenFile());

        public ICommand CreateRouteCommand => new RelayCommand(_ => CreateRoute());

        private void RegisterRoute(IRoute route)
        {
            _route = route;
            _route.Waypoints.CollectionChanged += OnWaypointsCollectionChanged;
            RegisterWaypointEvents(_route.Waypoints);
        }

        private System.Collections.ObjectModel.ObservableCollection<PassagePlanningWaypoint> GetPassagePlanningWaypoints()
        {
            var passagePlanningManager = new PassagePlanningManager(_route);
            return new System.Collections.ObjectModel.ObservableCollection<PassagePlanningWaypoint>(passagePlanningManager.GetPassagePlanningWaypoints());
        }

        private void OnMainModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IMainModel.Route))
                return;

            // On a route swap, the new route's collection and its waypoints get handlers before
            // the view is told to read again.
            RegisterRoute(_mainModel.Route);

            RaisePropertyChanged(nameof(Waypoints));
            RaisePropertyChanged(nameof(IsRouteEmpty));
        }

        private void OnWaypointsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Removed or replaced waypoints lose their handlers.
            if (e.OldItems != null)
                UnRegisterWaypointEvents(e.OldItems.Cast<IWaypoint>().ToList());
            // A reset (the route cleared) carries no old items.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                UnRegisterWaypointEvents(_registeredWaypoints.ToList());

            // When a waypoint is replaced, OldItems holds the old one and NewItems the new one, so
            // exactly one handler set is swapped.
            RaisePropertyChanged(nameof(Waypoints));
            RaisePropertyChanged(nameof(IsRouteEmpty));

            if (e.NewItems != null)
                RegisterWaypointEvents(e.NewItems.Cast<IWaypoint>().ToList());
        }

        /// <summary>
        /// This is a list, so a waypoint registered twice has two entries and two handler sets;
        /// each unregister removes one of each.
        /// </summary>
        private readonly List<IWaypoint> _registeredWaypoints = new List<IWaypoint>();

        private void RegisterWaypointEvents(ICollection<IWaypoint> waypoints)
        {
            foreach (IWaypoint waypoint in waypoints)
            {
                _registeredWaypoints.Add(waypoint);
                // The three change events share one handler, since any of them can change the
                // computed plan.
                waypoint.OnPositionChanged += OnWaypointChanged;
                waypoint.OnLegTypeChanged += OnWaypointChanged;
                waypoint.OnSpeedChanged += OnWaypointChanged;
                waypoint.PropertyChanged += OnWaypointPropertyChanged;
            }
        }

        private void UnRegisterWaypointEvents(ICollection<IWaypoint> waypoints)
        {
            foreach (IWaypoint waypoint in waypoints)
            {
                _registeredWaypoints.Remove(waypoint);
                waypoint.OnPositionChanged -= OnWaypointChanged;
                waypoint.OnLegTypeChanged -= OnWaypointChanged;
                waypoint.OnSpeedChanged -= OnWaypointChanged;
                waypoint.PropertyChanged -= OnWaypointPropertyChanged;
            }
        }

        private void OnWaypointChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(Waypoints));
            RaisePropertyChanged(nameof(IsRouteEmpty));
        }

        private void OnWaypointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Among ordinary property changes, only TurnRadius triggers a rebuild.
            if (e.PropertyName != nameof(IWaypoint.TurnRadius))
                return;

            RaisePropertyChanged(nameof(Waypoints));
            RaisePropertyChanged(nameof(IsRouteEmpty));
        }

        private static void OpenFile()
        {
            // Uses the first open MainWindow found among the application's windows.
            MainWindow mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            mainWindow.OpenFile();
        }

        private static void CreateRoute()
        {
            MainWindow mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            // Without a main window there is nothing to switch to, so the command does nothing.
            if (mainWindow == null)
                return;

            // The charts tab is selected before entering route selection, so the map is in view
            // while the user picks the route.
            mainWindow.TabControlMain.SelectedValue = mainWindow.ChartsTab;
            mainWindow.MappingControl.EnterRouteSelectionMode();
        }
    }
}
