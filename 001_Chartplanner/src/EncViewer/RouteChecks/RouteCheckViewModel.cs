/*
 * Drives the route check windows for the main model's route. ShowRouteCheckResult shows a progress
 * window while the dispatcher's current check is running. Once a check is done, it fills
 * RouteCheckItems with one item per feature found and opens the result window. While it waits, it
 * follows replacement checks from the dispatcher and moves its done handler onto each one. The
 * static _windowIsOpen flag tracks whether one of these windows is up, and the highlight commands
 * mark ENC features and re-render the ENC layer.
 */
using Chartplanner.EncViewer.RouteChecks.Models;
using Chartplanner.Mapping;
using Chartplanner.Mapping.Data;
using Chartplanner.Model;
using Chartplanner.WpfUtils;
using Chartplanner.Windows.EncViewer;
using ENCX;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Chartplanner.EncViewer.RouteChecks
{
    class RouteCheckViewModel: ObservableBase
    {
        /// <summary>
        /// Static, so all instances share it: a view model created while another's window is up
        /// closes its own window instead of opening one.
        /// </summary>
        private static bool _windowIsOpen = false;

        private readonly IMainModel _mainModel;
        private readonly IRoute _route;
        private readonly Window _window;
        private readonly LayerContainer _layerContainer;
        private readonly S57Draw _s57Draw;
        private readonly MapView _mapView;

        private RouteCheckItemViewModel _selectedRouteCheckItem;
        private RouteCheckProgressWindow _routeCheckProgressWindow;

        /// <summary>
        /// Kept in a field because the lambda captures the check and the progress view model, and
        /// the same delegate instance is needed to unsubscribe it later.
        /// </summary>
        private EventHandler<RouteCheck> _routeCheckDispatchedEventHandler;
        public ObservableCollection<RouteCheckItemViewModel> RouteCheckItems { get; private set; } = new ObservableCollection<RouteCheckItemViewModel>();

        public RouteCheckViewModel(IMainModel mainModel, Window window, LayerContainer layerContainer, S57Draw s57Draw, MapView mapView)
        {
            _window = window;
            _layerContainer = layerContainer;
            _s57Draw = s57Draw;
            _mapView = mapView;
            _mainModel = mainModel;
            _route = _mainModel.Route;
        }

        public RouteCheckItemViewModel SelectedRouteCheckItem
        {
            get
            {
                return _selectedRouteCheckItem;
            }
            set
            {                
                _selectedRouteCheckItem = value;
                RaisePropertyChanged();
                // The details text and the highlight command both depend on the selection, so
                // their bindings are notified too.
                RaisePropertyChanged(nameof(SelectedRouteCheckItemDetails));
                RaisePropertyChanged(nameof(HighlightSelectedFeatureCommand));
            }
        }

        public string SelectedRouteCheckItemDetails => SelectedRouteCheckItem?.AttributesDetailedText;

        /// <summary>
        /// Each command property builds a new RelayCommand on every read; the highlight command is
        /// enabled only while an item is selected.
        /// </summary>
        public ICommand HighlightSelectedFeatureCommand => new RelayCommand(_ => HighlightSelectedFeature(), _ => SelectedRouteCheckItem != null);

        public ICommand HighlightAllFeaturesCommand => new RelayCommand(_ => HightlightAllFeatures());

        public ICommand DisableHighlightingCommand => new RelayCommand(_ => DisableHightlighting());

        public ICommand CloseWindowCommand => new RelayCommand(_ => CloseWindow());
        /// <summary>
        /// Shows the RouteCheckProgressWindow or the RouteCheckWindow and closes the window itself if necessary.
        /// </summary>
        public void ShowRouteCheckResult()
        {
            // A call while a window is open works as a toggle: it closes the window passed in and
            // returns without changing the flag here.
            if (_windowIsOpen)
            {
                _window.Close();
                return;
            }

            var dispatcher = _mainModel.RouteCheckDispatcher;
            var routeCheck = dispatcher.CurrentRouteCheck;

            // For an unfinished check, the window passed in is only hidden, so showing the results
            // can close it later.
            if(!routeCheck.IsDone)
            {
                var routeCheckProgressViewModel = new RouteCheckProgressViewModel(routeCheck);
                routeCheckProgressViewModel.CloseWindowRequested += OnCloseWindowRequested;

                _window.Hide();
                _routeCheckProgressWindow = new RouteCheckProgressWindow(routeCheckProgressViewModel);
                _routeCheckProgressWindow.Closed += (_, __) => _windowIsOpen = false;
                _routeCheckProgressWindow.Show();
                _windowIsOpen = true;

                // When the dispatcher replaces the check, this handler passes the new check to the
                // progress view and moves the done handler onto it.
                _routeCheckDispatchedEventHandler = (_, newRouteCheck) => OnRouteCheckDispatched(routeCheck, newRouteCheck, routeCheckProgressViewModel);
                routeCheck.RouteCheckDone += OnRouteCheckDone;
                dispatcher.RouteCheckDispatched += _routeCheckDispatchedEventHandler;
            }
            else
                ShowRouteCheckResult(routeCheck);
        }

        public void HighlightSelectedFeature()
        {
            if (SelectedRouteCheckItem != null)
            {
                _s57Draw.HighlightFeature(SelectedRouteCheckItem.S57FeatureId, exclusive: true);
                _layerContainer.RenderEncLayer();
            }
        }

        public void HightlightAllFeatures()
        {
            // Highlights each item with exclusive false, then renders the ENC layer once after the
            // loop rather than once per item.
            foreach (var item in RouteCheckItems)
                _s57Draw.HighlightFeature(item.S57FeatureId, exclusive: false);

            _layerContainer.RenderEncLayer();
        }

        public void DisableHightlighting()
        {
            _s57Draw.HighlightFeature(null, exclusive: true);
            _layerContainer.RenderEncLayer();
        }

        public void NavigateToFeature()
        {
            SelectedRouteCheckItem?.NavigateToFeature();
        }

        private void CloseWindow()
        {
            // Both subscriptions are removed before closing so that a check finishing later does
            // not open the result window.
            var dispatcher = _mainModel.RouteCheckDispatcher;
            dispatcher.CurrentRouteCheck.RouteCheckDone -= OnRouteCheckDone;
            dispatcher.RouteCheckDispatched -= _routeCheckDispatchedEventHandler;

            CloseAssociatedWindow();
            _windowIsOpen = false;
        }

        private void OnCloseWindowRequested(object sender, EventArgs e)
        {
            // The sender is cast to the progress view model, so this handler is only for that
            // type; it detaches itself before closing.
            var progressViewModel = (RouteCheckProgressViewModel)sender;
            progressViewModel.CloseWindowRequested -= OnCloseWindowRequested;

            CloseWindow();
            return;
        }

        private void OnRouteCheckDispatched(RouteCheck oldRouteCheck, RouteCheck newRouteCheck, RouteCheckProgressViewModel routeCheckProgressViewModel)
        {
            // The progress view and the done handler follow the new check, so the results shown
            // are for the latest check, not the one it replaced.
            routeCheckProgressViewModel.UpdateRouteCheck(newRouteCheck);
            oldRouteCheck.RouteCheckDone -= OnRouteCheckDone;
            newRouteCheck.RouteCheckDone += OnRouteCheckDone;
        }

        private void OnRouteCheckDone(object sender, EventArgs e)
        {
            var routeCheck = (RouteCheck)sender;
            // The handlers are unsubscribed before showing results, so one check opens at most one
            // result window and a check dispatched later by a route edit opens none.
            routeCheck.RouteCheckDone -= OnRouteCheckDone;
            _mainModel.RouteCheckDispatcher.RouteCheckDispatched -= _routeCheckDispatchedEventHandler;
            ShowRouteCheckResult(routeCheck);
        }

        private void ShowRouteCheckResult(RouteCheck routeCheck)
        {
            // Dispatcher.Invoke runs the body on the application's UI thread and blocks the caller
            // until it finishes; the windows and the bound RouteCheckItems are created and changed
            // there.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                CreateRouteCheckItemViewModels(routeCheck.Result);

                // Whichever window is showing, the progress window or the one passed in, is closed
                // before the result window opens.
                _routeCheckProgressWindow?.Close();
                _window?.Close();

                var window = new RouteCheckWindow(this);
                // Any close, the title bar's too, lets the next call open a window again.
                window.Closed += (_, __) => _windowIsOpen = false;
                window.Show();
                _windowIsOpen = true;
            }));
        }

        private void CreateRouteCheckItemViewModels(RouteCheckResult routeCheckResult)
        {
            // Clearing first makes a repeat call replace the items rather than append to them.
            RouteCheckItems.Clear();

            var s57Manager = EncViewerLibrary.GetS57Manager();

            foreach (var routeLeg in routeCheckResult.RouteLegs)
            {
                // Runs from all areas of the leg are flattened, and one item is made per feature
                // per run, so a feature listed in two runs appears twice.
                var runs = routeLeg.Areas.SelectMany(a => a.Runs).ToList();
                foreach (var run in runs)
                {
                    foreach(var feature in run.Features)
                    {
                        // Each feature id is parsed into a new COM identifier object created from
                        // a fixed class id, then looked up through the S57 manager.
                        var featureId = (S57FeatureIdentifier)Activator.CreateInstance(Type.GetTypeFromCLSID(Guid.Parse("CB25F604-7CB6-11E1-8889-0024E84637BE")));
                        featureId.FromString(feature.Id);
                        var featureInfo = s57Manager.FeatureInfo(featureId);

                        // The leg number is 1-based: IndexOf gives 0 for the first route leg, so
                        // it shows as 1, and a Leg not in the route gives -1 and so shows as 0.
                        var item = new RouteCheckItemViewModel(featureInfo, run, _mapView, _route.Legs.IndexOf(routeLeg.Leg) + 1);
                        RouteCheckItems.Add(item);
                    }
                }
            }

            RaisePropertyChanged(nameof(RouteCheckItems));
        }
    }
}
