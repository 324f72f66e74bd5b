/*
 * A WPF map element that draws one root DrawingVisual, whose children are the container visuals of
 * the layers held by a LayerContainer, over an application-workspace background. Mouse input goes
 * to the SelectionModeController's current selection mode, with the map view handling panning and
 * zooming. Changes to position, zoom and size go to the static MappingEventManager and then
 * trigger a full redraw of the layer visuals. While visual actions are suspended, redraws and
 * highlight updates are only flagged, and they run once on resume. The data context must be an
 * IMainModel, which can be set only once; its route's leg and waypoint collections are replayed to
 * and then forwarded through the event manager.
 */
using Chartplanner;
using Chartplanner.EncViewer;
using Chartplanner.Mapping;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.Debugging;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Mapping.Functions;
using Chartplanner.Mapping.HitTesting;
using Chartplanner.Mapping.Layers;
using Chartplanner.Mapping.SelectionModes;
using Chartplanner.Mapping.Visuals.ContainerVisuals;
using Chartplanner.Model;
using Chartplanner.Windows.EncViewer;
using Chartplanner.WpfUtils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Cursors = System.Windows.Input.Cursors;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseWheelEventArgs = System.Windows.Input.MouseWheelEventArgs;

namespace ChartplannerMapping
{
    internal class MappingControl : FrameworkElement, INotifyPropertyChanged, IMappingControl, IDisposable
    {
        #region Properties

        /// <summary>
        /// When true, the constructor stops right after creating the map view, so no layers,
        /// visuals or event subscriptions are set up.
        /// </summary>
        public static Boolean DoNotInitiateVisuals { get; set; }

        /// <summary>
        /// Shared by every MappingControl instance; each constructed control subscribes its
        /// handlers to this one object.
        /// </summary>
        public static MappingEventManager MappingEventManager { get; } = new MappingEventManager();

        #endregion

        #region Private properties

        /// <summary>
        /// Built in the constructor before the selection mode controller and popup manager, because
        /// both take it as a dependency.
        /// </summary>
        private readonly LayerContainer _layerContainer;
        private readonly SelectionModeController _selectionModeController;
        private readonly PopupManager _popupManager;
        private readonly MapView _mapView;
        /// <summary>
        /// Set once from the data context; a second IMainModel data context throws in
        /// OnDataContextChanged.
        /// </summary>
        private IMainModel _mainModel;
        /// <summary>
        /// The route whose collections currently carry this control's handlers, kept so they can be
        /// detached when the model reports a new Route.
        /// </summary>
        private IRoute _boundRoute;

        private readonly Diagnostics _diagnostics = new Diagnostics();
        private readonly DrawingVisual _appWorkspaceVisual = new DrawingVisual();
        /// <summary>
        /// Shared with the layer container and selection mode controller, so drag state and mouse
        /// position set here are seen by both.
        /// </summary>
        private readonly MouseData _mouseData = new MouseData();
        /// <summary>
        /// Holds the flags for deferred work: suspended route changes, pending visual updates and
        /// pending highlight/tooltip updates.
        /// </summary>
        private readonly SuspensionManager _suspensionManager = new SuspensionManager();

        #endregion

        #region Static unchangeable properties

        /// <summary>
        /// Cached event args are reused on every notification to avoid an allocation each time;
        /// each string must match its property name exactly for bindings to refresh.
        /// </summary>
        private static readonly PropertyChangedEventArgs _zoomLevelChangedEventArgs = new PropertyChangedEventArgs("ZoomLevel");
        private static readonly PropertyChangedEventArgs _mousePositionChangedEventArgs = new PropertyChangedEventArgs("MousePositionWGS84");
        private static readonly PropertyChangedEventArgs _selectionModeChangedEventArgs = new PropertyChangedEventArgs("SelectionMode");
        private static readonly PropertyChangedEventArgs _isPointSelectionModeChangedEventArgs = new PropertyChangedEventArgs("IsPointSelectionMode");
        private static readonly PropertyChangedEventArgs _isAreaSelectionModeChangedEventArgs = new PropertyChangedEventArgs("IsAreaSelectionMode");
        private static readonly PropertyChangedEventArgs _isRouteSelectionModeChangedEventArgs = new PropertyChangedEventArgs("IsRouteSelectionMode");
        private static readonly PropertyChangedEventArgs _isEncViewerPickReportSelectionModeChanged = new PropertyChangedEventArgs("IsEncViewerPickReportSelectionMode");
        private static readonly PropertyChangedEventArgs _canSelectFromRouteChangedEventArgs = new PropertyChangedEventArgs("CanSelectFromRoute");
        private static readonly PropertyChangedEventArgs _canDoRouteCheckChangedEventArgs = new PropertyChangedEventArgs("CanDoRouteCheck");

        #endregion

        #region Interface implementation

        #region IMappingControl related

        /// <summary>
        /// Gets or sets a value indicating whether the area selection mode is enabled.
        /// </summary>
        public Boolean IsAreaSelectionMode
        {
            get { return _selectionModeController.SelectionMode is AreaSelectionMode; }
            set
            {
                // Clearing the flag always falls back to point selection, whichever mode was
                // active before.
                if (value)
                {
                    _selectionModeController.SetAreaSelectionMode();
                }
                else
                {
                    _selectionModeController.SetPointSelectionMode();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the route selection mode is enabled.
        /// </summary>
        public Boolean IsRouteSelectionMode
        {
            get { return _selectionModeController.SelectionMode is RouteSelectionMode; }
            set
            {
                if (value)
                {
                    _selectionModeController.SetRouteSelectionMode();
                }
                else
                {
                    _selectionModeController.SetPointSelectionMode();
                }
            }
        }

        public Boolean IsEncViewerPickReportSelectionMode
        {
            get { return _selectionModeController.SelectionMode is EncViewerPickReportSelectionMode; }
            set
            {
                if (value)
                {
                    _selectionModeController.SetEncViewerPickReportSelectionMode();
                }
                else
                {
                    _selectionModeController.SetPointSelectionMode();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the point selection mode is enabled.
        /// </summary>
        public Boolean IsPointSelectionMode
        {
            // The pick-report mode is excluded explicitly, so this reads false while that mode is
            // active even if it also counts as a PointSelectionMode.
            get { return _selectionModeController.SelectionMode is PointSelectionMode && !(_selectionModeController.SelectionMode is EncViewerPickReportSelectionMode); }
            // Any assigned value, true or false, switches to point selection mode.
            set { _selectionModeController.SetPointSelectionMode(); }
        }

        public Boolean CanSelectFromRoute
        {
            get { return _layerContainer.CanSelectFromRoute; }
            set { _layerContainer.CanSelectFromRoute = value; }
        }

        public Boolean CanDoRouteCheck
        {
            get { return _layerContainer.CanDoRouteCheck; }
            set { _layerContainer.CanDoRouteCheck = value; }
        }

        public Boolean IsEncLayerEnabled
        {
            get { return _layerContainer.IsEncLayerEnabled; } 
            set 
            { 
                _layerContainer.IsEncLayerEnabled = value;
                // Reads the state back from the container, and leaves the pick-report mode when
                // the ENC layer ends up disabled, so that mode cannot stay active with the layer
                // off.
                if (!_layerContainer.IsEncLayerEnabled && _selectionModeController.SelectionMode is EncViewerPickReportSelectionMode)
                {
                    _selectionModeController.SetPointSelectionMode();
                }

                InvokePropertyChanged("IsEncLayerEnabled");
            }
        }

        /// <summary>
        /// Evaluated on every read; no change notification is raised for it here.
        /// </summary>
        public bool IsEncLayerVisible => EncViewerLibrary.HasValidLicense();

        /// <summary>
        /// While suspended, route changes are only recorded; when resumed, a recorded change is applied once.
        /// </summary>
        public Boolean RouteChangesAreSuspended
        {
            get { return _suspensionManager.RouteChangesAreSuspended; }
            set
            {
                // Assigning the current value does nothing, so a second suspend does not clear a
                // change already recorded.
                if (_suspensionManager.RouteChangesAreSuspended == value)
                {
                    return;
                }

                if (value)
                {
                    // The recorded flag is reset at the start of each suspension, so only changes
                    // made during this suspension count.
                    _suspensionManager.RouteChangedWhileSuspended = false;
                    _suspensionManager.RouteChangesAreSuspended = true;
                    return;
                }

                _suspensionManager.RouteChangesAreSuspended = false;
                if (_suspensionManager.RouteChangedWhileSuspended)
                {
                    // Route changes recorded during suspension collapse into this single call, for
                    // example three waypoint edits giving one update.
                    _layerContainer.InvokeRouteChanged();
                    _suspensionManager.RouteChangedWhileSuspended = false;
                }
            }
        }

        public ICommand OpenEncViewerSettings
        {
            get
            {
                // Each read of the property builds a new command; the dialog is modal, so
                // execution blocks until it closes.
                return new RelayCommand(_ =>
                {
                    var settingsWindow = new SettingsWindow(MappingEventManager);
                    settingsWindow.ShowDialog();
                });
            }
        }

        public ICommand ShowRouteCheckResult
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    // The window receives the main model, layer container, map view and the
                    // library's S57 drawer, so _mainModel should be set before this command runs.
                    var routeCheckWindow = new RouteCheckWindow(_mainModel, _layerContainer, EncViewerLibrary.GetS57Draw(), _mapView);
                    routeCheckWindow.ShowRouteCheckResult();
                });
            }
        }

        /// <summary>
        /// Selects publications from the route, when in route selection mode.
        /// </summary>
        public void InvokeSelectFromRoute()
        {
            using (new VisualActionsSuspender())
            {
                // Outside route selection mode the call does nothing, unlike
                // InvokeSelectPublicationsFromRoute, which forwards unconditionally.
                if (_selectionModeController.SelectionMode is RouteSelectionMode)
                {
                    MappingEventManager.InvokeSelectPublicationsFromRoute();
                }
            }
        }

        /// <summary>
        /// Must be called from view model
        /// </summary>
        public void InvokeSelectPublicationsFromRoute()
        {
            MappingEventManager.InvokeSelectPublicationsFromRoute();
        }

        /// <summary>
        /// Sets the KmlLayer with Uri.
        /// </summary>
        /// <param name="uri"></param>
        public void InvokeLoadKml(Uri uri)
        {
            MappingEventManager.InvokeLoadKml(uri);
        }

        /// <summary>
        /// See InvokeLoadKml.
        /// </summary>
        /// <param name="uri"></param>
        public void InvokeUnLoadKml(Uri uri)
        {
            MappingEventManager.InvokeUnLoadKml(uri);
        }

        public event EventHandler PublicationsHighlightedChanged;

        private void InvokePropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        private void InvokePropertyChanged([CallerMemberName] String name = null)
        {
            // The name comes from the caller's member name unless it is passed explicitly, as
            // IsEncLayerEnabled does.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Removes the attention from any item currently with attention.
        /// </summary>
        public void InvokeRemoveHighlight()
        {
            MappingEventManager.InvokeRemoveHighlight();
        }

        #endregion
        #region IFrameworkElement related

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The control has exactly one visual child, the workspace visual, which holds all layer
        /// visuals.
        /// </summary>
        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            // The index is not checked, because only index 0 can be requested while the count is
            // 1.
            return _appWorkspaceVisual;
        }

        #endregion

        #endregion

        #region Constructor

        public MappingControl()
        {
            // The map view is created before the designer check so it exists even in design mode,
            // where all other readonly dependencies stay null.
            _mapView = new MapView(DesignerProperties.GetIsInDesignMode(this));

            // No further constructor code must run if in Designer mode or do not create any visuals, as it is not
            // supported, and will crash the Designer window.
            if (DesignerProperties.GetIsInDesignMode(this) || DoNotInitiateVisuals)
            {
                return;
            }
            // Subscribed before anything else so the first layout pass sizes the map view and
            // draws the background.
            SizeChanged += OnSizeChanged;

            _diagnostics.Start();
            var legsManager = new LegsManager(MappingEventManager, _mapView);
            _layerContainer = new LayerContainer(_mapView, _suspensionManager, _mouseData, MappingEventManager, legsManager);
            _selectionModeController = new SelectionModeController(_mapView, _mouseData, _layerContainer, MappingEventManager);
            _popupManager = new PopupManager(this, MappingEventManager, _selectionModeController, legsManager);
            // The workspace visual must be a visual child before layers are added, and layer order
            // in the container decides draw order, with later layers on top.
            AddVisualChild(_appWorkspaceVisual);

            // Add layers to mapping control.
            foreach (ILayer layer in _layerContainer.Layers)
            {
                _appWorkspaceVisual.Children.Add(layer.GetMappingContainerVisual());
            }

            DataContextChanged += OnDataContextChanged;
            // Enables touch manipulation events on this element.
            IsManipulationEnabled = true;
            _mapView.OnPositionChanged += OnPositionPropertyChanged;
            _mapView.OnZoomLevelChanged += OnZoomLevelPropertyChanged;
            _mouseData.MousePositionWGS84Changed += OnMousePositionWGS84Changed;
            _selectionModeController.SelectionModeChanged += OnSelectionModeChanged;
            MappingEventManager.PublicationsHighlightedChanged += OnPublicationsHighlightedChanged;
            MappingEventManager.TurnValidationErrorsChanged += OnTurnValidationErrorsChanged;
            _layerContainer.CanSelectFromRouteChanged += OnCanSelectFromRouteChanged;
            _layerContainer.CanDoRouteCheckChanged += OnCanDoRouteCheckChanged;

            // These are static events, so this instance stays referenced by them until Dispose
            // unsubscribes them.
            VisualActionsSuspender.SuspendVisualActions += OnSuspendVisualActions;
            VisualActionsSuspender.ResumeVisualActions += OnResumeVisualActions;

            // Sets the cross cursor used while no drag is in progress.
            ResetCursor();

            // The map starts fully zoomed out; this gives the map view its size.
            ZoomLevel = MinZoomLevel;

            // Installing new ENC cells or permits changes what the chart layers can draw, so both
            // events trigger a full redraw.
            var sencManager = EncViewerLibrary.GetSencManager();
            sencManager.EncsInstalled += OnEncsInstalled;
            sencManager.PermitsInstalled += OnPermitsInstalled;
        }

        #endregion

        #region Event Receivers

        private void OnMousePositionWGS84Changed(object sender, EventArgs e)
        {
            InvokePropertyChanged(_mousePositionChangedEventArgs);
        }

        private void OnPositionPropertyChanged(Object sender, Point newPosition)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            PerformanceDebugging.TrackMethodCalls();

            // Longitude 180 and -180 are the same meridian, so 180 is normalized to -180 before
            // the projected position is stored.
            if(newPosition.X == 180) // Use equivalent value to wrap around...
            {
                newPosition.X = -180;
            }
            _mapView.SetScaledProjectedPosition(newPosition);

            // The event manager is notified before the redraw so that layers can update their
            // state first.
            MappingEventManager.InvokePositionChanged();
            UpdateAllVisuals();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PerformanceDebugging.TrackMethodCalls();

            // A null data context is ignored, so clearing the context from a model returns here
            // before the NotSupportedException check.
            if (e.NewValue == null)
            {
                return;
            }

            if (e.OldValue is IMainModel)
            {
                // Replacing one main model with another is not supported; the model can be set
                // only once.
                throw new NotSupportedException();
            }

            if (e.NewValue is IMainModel mainModel)
            {
                _mainModel = mainModel;
                _mainModel.PropertyChanged += OnMainModelPropertyChanged;
                // The model is handed to the selection mode controller and event manager before
                // the redraw and before route binding, which replays the route collections.
                _selectionModeController.SetMainModel(_mainModel);
                MappingEventManager.InvokeMainModelChanged(_mainModel);
                UpdateAllVisuals();
                BindRouteViewModelEvents();
            }
        }

        private void OnZoomLevelPropertyChanged(object sender, Double newZoomLevel)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            PerformanceDebugging.TrackMethodCalls();

            // The map view recalculates its scaling from the new level and the current pixel size,
            // then re-derives its projected position at that scale.
            _mapView.ZoomLevelChanged(newZoomLevel, ActualWidth, ActualHeight);
            _mapView.SetScaledProjectedPosition();

            MappingEventManager.InvokeZoomLevelChanged();
            UpdateAllVisuals();
            // The property change is raised last, after the visuals have already been redrawn for
            // the new zoom level.
            InvokePropertyChanged(_zoomLevelChangedEventArgs);
        }

        /// <summary>
        /// Handles size changed events for the mapping control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Runs before the designer check, so the map view gets its size in design mode too.
            _mapView.SetSize(RenderSize, ActualWidth, ActualHeight);

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                _mapView.ChangeSize(e.NewSize.Width, e.NewSize.Height);

                // Set background color of the app workspace
                using (var dc = _appWorkspaceVisual.RenderOpen())
                {
                    // A DrawingVisual renders its own drawing beneath its children, so this
                    // rectangle forms the background behind all layer visuals, and RenderOpen
                    // replaces the previous rectangle.
                    dc.DrawRectangle(SystemColors.AppWorkspaceBrush, null, new Rect(e.NewSize));
                }

                MappingEventManager.InvokeSizeChanged(e.NewSize);
                // While visual actions are suspended, UpdateAllVisuals only sets
                // RequireVisualUpdates, and OnResumeVisualActions performs that update later.
                UpdateAllVisuals();
            }
        }

        private void OnMainModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a replaced Route matters here: BindRouteViewModelEvents moves the collection
            // handlers to the new route and replays its contents.
            if(e.PropertyName == "Route")
            {
                BindRouteViewModelEvents();
            }
        }

        private void OnRouteChanged(object sender, EventArgs args)
        {
            _layerContainer.InvokeRouteChanged();
        }

        private void OnSelectionModeChanged(object sender, SelectionModeChangedEventArgs e)
        {
            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                // SelectionMode is always reported; each specific Is...SelectionMode is reported
                // only when the event args flag it as changed.
                InvokePropertyChanged(_selectionModeChangedEventArgs);

                if (e.HasAreaSelectionModeChanged) { InvokePropertyChanged(_isAreaSelectionModeChangedEventArgs); }
                if (e.HasRouteSelectionModeChanged) { InvokePropertyChanged(_isRouteSelectionModeChangedEventArgs); }
                if (e.HasPointSelectionModeChanged) { InvokePropertyChanged(_isPointSelectionModeChangedEventArgs); }
                if (e.HasEncViewerPickReportSelectionModeChanged) { InvokePropertyChanged(_isEncViewerPickReportSelectionModeChanged); }

                ResetCursor();
                // The new mode is notified last, after bindings and cursor reflect it.
                _selectionModeController.SelectionMode.OnSelectionModeChanged();
            }
        }

        private void OnPublicationsHighlightedChanged(object sender, EventArgs e)
        {
            // The original sender is passed through, not this control.
            PublicationsHighlightedChanged?.Invoke(sender, e);
            InvokePropertyChanged(nameof(this.HighlightedPublications));
        }

        private void OnCanSelectFromRouteChanged(object sender, EventArgs e)
        {
            InvokePropertyChanged(_canSelectFromRouteChangedEventArgs);
        }
        
        private void OnCanDoRouteCheckChanged(object sender, EventArgs e)
        {
            InvokePropertyChanged(_canDoRouteCheckChangedEventArgs);
        }


        private void OnSuspendVisualActions(object sender, EventArgs e)
        {
            // Hit tests are turned off while suspended; this dereferences _mainModel, so it relies
            // on a model having been set.
            _mainModel.OnStartSuspendingVisualActions(sender, e);   // Notify child classes to start suspending visual actions (and other things)
            _layerContainer.SuspendHitTests = true;
        }

        private void OnResumeVisualActions(object sender, EventArgs e)
        {
            // Resume order: the model is notified, hit tests are re-enabled, then each deferred
            // update runs at most once and its flag is cleared.
            _mainModel.OnResumeVisualActions(sender, e);

            _layerContainer.SuspendHitTests = false;

            if (_suspensionManager.RequireVisualUpdates)
            {
                // Work deferred during suspension runs here once, however many redraws were
                // requested meanwhile.
                UpdateAllVisuals();
                _suspensionManager.RequireVisualUpdates = false;
            }

            if (_suspensionManager.RequireUpdateHightLightsAndToolTips)
            {
                _layerContainer.UpdateHighlightsAndTooltips();
                _suspensionManager.RequireUpdateHightLightsAndToolTips = false;
            }
        }

        private void OnEncsInstalled(object sender, EventArgs e)
        {
            UpdateAllVisuals();
        }

        private void OnPermitsInstalled(object sender, EventArgs e)
        {
            UpdateAllVisuals();
        }

        #region Turn validation

        private void OnTurnValidationErrorsChanged(object sender, TurnValidationErrorsChangedEventArgs e)
        {
            // ShouldShowTurnValidationErrors is derived from this value, so both notifications are
            // raised.
            TurnValidationErrors = e.Errors;
            InvokePropertyChanged(nameof(TurnValidationErrors));
            InvokePropertyChanged(nameof(ShouldShowTurnValidationErrors));
        }

        public String TurnValidationErrors { get; private set; }

        /// <summary>
        /// True only for text with at least one non-whitespace character; null, empty and
        /// whitespace all hide the errors.
        /// </summary>
        public Boolean ShouldShowTurnValidationErrors => !String.IsNullOrWhiteSpace(TurnValidationErrors);

        #endregion
        #endregion

        #region Private methods

        /// <summary>
        /// The zoom level will be limited to a value between 2.3 and 17.
        ///
        /// The zoom level is what the user selects, and what should be saved in journey file.
        /// In general, you do not want to operate on the zoom level, but rather the keystone zoom level (which takes
        /// the zoom level to the integer level), in order to keep performance when zooming between integer levels.
        ///
        /// If the zoom is within integer level, no updates should be needed, else the keystone zoom level will change,
        /// and update, and layout transformations must occur, and all visuals re-drawn. 
        /// </summary>
        [Category("Layout"), Description("maximum zoom level")]
        public Double MaxZoomLevel => Chartplanner.Mapping.ZoomLevel.MAX_ZOOM_LEVEL;

        [Category("Layout"), Description("minimum zoom level")]
        public Double MinZoomLevel => Chartplanner.Mapping.ZoomLevel.MIN_ZOOM_LEVEL;

        [Category("Layout")]
        public Double ZoomLevel
        {
            // The getter unwraps the map view's ZoomLevel value.
            get { return _mapView.ZoomLevel.Value; }
            set
            {
                using (new UserActionScope())
                {
                    // The raw double is wrapped in a ZoomLevel before being handed to the map
                    // view, which can then raise OnZoomLevelChanged, and that handler triggers the
                    // redraw.
                    _mapView.SetZoomLevel(new ZoomLevel(value));
                }
            }
        }

        /// <summary>
        /// Do not invoke this event, when user is dragging with left mouse button.
        /// </summary>
        private void ResetDragMode()
        {
            // Clears both the drag mode and the dragging flag, then releases capture so mouse
            // events go back to normal hit testing.
            _mouseData.DragMode = DragModeEnum.None;
            _mouseData.IsDragging = false;
            ReleaseMouseCapture();
            ResetCursor();
        }

        private void SetDragMode(Point mousePosition, DragModeEnum dragMode)
        {
            _mouseData.DragMode = dragMode;
            // DragPosition records where the press happened; IsDraggingWithinBoundary compares the
            // release position against it.
            _mouseData.DragPosition = mousePosition;
            // Capturing keeps move and button-up events arriving here even when the pointer leaves
            // the control during a drag.
            CaptureMouse();
        }

        #region Events

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                // Only the pixel position is recorded; the WGS84 position is set on the next mouse
                // move.
                _mouseData.LastMousePosition = e.GetPosition(this);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                _mouseData.MousePositionWGS84 = null;
                // int.MinValue on both axes is stored as a marker for no position while the
                // pointer is outside the control.
                _mouseData.LastMousePosition = new Point(int.MinValue, int.MinValue);
                var position = e.GetPosition(this);

                // Zero counts as outside and the full width or height as inside; for a width of
                // 800, X = 800 stays inside while X = 801 or X = 0 has left.
                var hasLeftControl = position.X <= 0 || position.X > ActualWidth || position.Y <= 0 || position.Y > ActualHeight;
                // Highlights are cleared only when the main window is active and the pointer is
                // really outside the bounds.
                if (Application.Current?.MainWindow?.IsActive == true && hasLeftControl)
                {
                    MappingEventManager.InvokeRemoveHighlight();
                    _layerContainer.UpdateHighlightsAndTooltips();

                    if (_selectionModeController.SelectionMode is RouteSelectionMode)
                    {
                        // In route selection mode the route layer is refreshed once more after the
                        // highlight is removed.
                        _layerContainer.InvokeRouteChanged();
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                var position = e.GetPosition(this);

                var basePosition = _mapView.GetBaseProjectedPosition(position);
                // A base projected Y below 0 or above MapSize lies off the map vertically, so no
                // world position is reported there.
                if (basePosition.Y < 0 || basePosition.Y > _mapView.MapSize)
                {
                    // Do nothing, as mouse is outside map area
                    _mouseData.MousePositionWGS84 = null;
                    return;
                }

                var projectedPosition = _mapView.CalculateProjectedPosition(position);

                _mouseData.MousePositionWGS84 = _mapView.GetWorldPosition(projectedPosition);

                // The world conversion can return null, and then the move is ignored without
                // updating LastMousePosition.
                if (_mouseData.MousePositionWGS84 == null)
                {
                    return;
                }

                if (_mouseData.DragMode == DragModeEnum.None)
                {
                    // Without a drag, the mode handles hover, and highlights and tooltips follow
                    // the new position.
                    _selectionModeController.SelectionMode.OnNoDragMouseMove(position);
                    _layerContainer.UpdateHighlightsAndTooltips();
                }
                else
                {
                    // wasDragging is false on the first move after a press, which lets the mode
                    // tell the start of a drag from its continuation.
                    var wasDragging = _mouseData.IsDragging;
                    _mouseData.IsDragging = true;
                    _selectionModeController.SelectionMode.OnDragging(position, projectedPosition, wasDragging);
                }

                _mouseData.LastMousePosition = position;
                e.Handled = true;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                var position = e.GetPosition(this);

                // A single click starts a left drag; a double click zooms in only when the last
                // hit test found no mapping visual under the pointer.
                if (e.ClickCount == 1)
                {
                    // SetDragMode stores DragPosition first, and the area-mode hit test below
                    // relies on that.
                    SetDragMode(position, DragModeEnum.Left);
                    if (_selectionModeController.SelectionMode is AreaSelectionMode)
                    {
                        // Invoked to pin down the tooltip
                        _layerContainer.PointHitTest(HitTestTarget.Normal, _mouseData.DragPosition);
                    }
                }
                else if (e.ClickCount == 2 && _layerContainer.LastHitMappingVisual == null)
                {
                    _mapView.ZoomToNextLevel(position);
                }

                e.Handled = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                // Only single-click releases reach the selection mode, so the release of a double
                // click is not handled as a selection.
                if (e.ClickCount == 1)
                {
                    var position = e.GetPosition(this);
                    var isMouseUpWithinBoundary = _mouseData.IsDraggingWithinBoundary(position);

                    _selectionModeController.SelectionMode.OnLeftButtonUp(position, isMouseUpWithinBoundary);
                }

                // The drag is reset only when it is a left drag, so releasing the left button
                // during a right drag leaves that drag running.
                if (_mouseData.DragMode == DragModeEnum.Left)
                {
                    ResetDragMode();
                }

                e.Handled = true;
            }
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                var position = e.GetPosition(this);

                if (e.ClickCount == 1)
                {
                    // A right drag starts only when no drag is active, so it cannot replace a left
                    // drag in progress.
                    if (_mouseData.DragMode == DragModeEnum.None)
                    {
                        SetDragMode(position, DragModeEnum.Right);
                        if (_selectionModeController.SelectionMode is AreaSelectionMode)
                        {
                            // Invoked to pin down the tooltip
                            _layerContainer.PointHitTest(HitTestTarget.Selected, _mouseData.DragPosition);
                        }
                    }
                }
                else if (e.ClickCount == 2)
                {
                    // A right double click zooms out around the pointer, then lets the mode react
                    // and refreshes highlights for the new scale.
                    _mapView.ZoomToPreviousLevel(position);
                    _selectionModeController.SelectionMode.OnZoomToPreviousLevel(position);
                    _layerContainer.UpdateHighlightsAndTooltips();
                }

                e.Handled = true;
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                var position = e.GetPosition(this);
                // The boundary check runs before the click-count test, while DragPosition still
                // holds the press position.
                var isMouseUpWithinBoundary = _mouseData.IsDraggingWithinBoundary(position);

                if (e.ClickCount == 1)
                {
                    _selectionModeController.SelectionMode.OnRightButtonUp(position, isMouseUpWithinBoundary);
                }

                if (_mouseData.DragMode == DragModeEnum.Right)
                {
                    // Like the left-button case, only a right drag is reset here.
                    ResetDragMode();
                }

                e.Handled = true;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            using (new UserActionScope())
            using (new VisualActionsSuspender())
            {
                // One standard wheel notch has a Delta of 120, so a delta of 240 gives 2.0 zoom
                // steps and a negative delta zooms out.
                var delta = e.Delta / 120.0;
                var position = e.GetPosition(this);

                _mapView.UpdateZoomLevel(delta, position);
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Resetting to use the global Cursors.Cross apparently doesn't work well, as that would
        /// leave a handle open that doesn't get released.
        /// So, rather assign the cursor to itself, which will release the handle and
        /// create a new handle each time, which is properly released, according to:
        /// https://stackoverflow.com/questions/714666/wpf-can-not-dispose-cursor/1027498#1027498
        /// Note that the above solution does create a cursor each time the getter for Cursor is called.
        /// It apparently does not seem to create a memory leak when using the SystemCursors class, but this was not
        /// tested... (So if memory leaks, this might be why...).
        /// A downside is that changing the Cursor will invoke an event, which may result in unsuspended execution. 
        /// </summary>
        private void ResetCursor()
        {
            Cursor = Cursors.Cross;
        }

        #endregion

        [ShouldBeCalledOncePerUserAction]
        private void UpdateAllVisuals()
        {
            // A hidden map view returns at once without setting RequireVisualUpdates, so no update
            // is deferred for it.
            if(!_mapView.IsVisible)
            {
                return;
            }
            // During suspension the update is only flagged, and OnResumeVisualActions runs it
            // once.
            if (VisualActionsSuspender.VisualActionsSuspended)
            {
                _suspensionManager.RequireVisualUpdates = true;
                return;
            }

            PerformanceDebugging.TrackMethodCalls();

            // Subscribers are notified before any layer redraws, then each MappingContainerVisual
            // child updates itself; other child types are skipped.
            MappingEventManager.InvokeUpdatingVisuals();
            foreach (var visual in _appWorkspaceVisual.Children)
            {
                var mappingContainerVisual = visual as MappingContainerVisual;
                mappingContainerVisual?.UpdateContainerVisuals();
            }
        }

        public HashSet<Publication> PublicationHitList
        {
            get
            {
                // Read from the publication layer on every access.
                return _layerContainer.GetPublicationLayer().PublicationHitList;
            }
        }

        /// <summary>
        /// Zoom to a port or publication
        /// </summary>
        /// <param name="item"></param>
        public void ZoomOnItem(object item)
        {
            if(item is Port port)
            {
                _mapView.SetPosition(port.Location);
                // The target level is 10 minus the integer size; a port whose Size casts to 3
                // gives level 7.
                var newZoomLevel = 10.0 - (int)port.Size;

                // The map only zooms in: if the current level is already 7 or more, only the
                // position changes.
                if(ZoomLevel < newZoomLevel )
                {
                    ZoomLevel = newZoomLevel;
                }
            }
            else if(item is Publication publication)
            {
                // Highlight and attention are both cleared before attention is set, so only this
                // publication keeps it; items of other types are ignored.
                MappingEventManager.InvokeRemoveHighlight();
                RemoveAttention();
                AddAttention(publication);
            }
        }

        public void RemoveAttention()
        {
            MappingEventManager.InvokeResetAttention();
        }

        public void AddAttention(Publication publication)
        {
            MappingEventManager.InvokeSetAttention(publication);
        }

        /// <summary>
        /// Make this call where it is possible to certainly say ONLY do once per user action,
        /// and not possibly more than once, if some code is re-used, etc...
        //  Updates chart-states in route.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [ShouldBeCalledOncePerUserAction]
        public void ReUpdatePublicationHitList(object sender, SelectionChangedEventArgs e)
        {
            PerformanceDebugging.TrackMethodCalls();

            // Outside route selection mode, selection changes do not trigger a route hit test.
            if (_selectionModeController.SelectionMode is RouteSelectionMode)
            {
                MappingEventManager.InvokeRouteHitTest();
            }
        }

        public void EnterRouteSelectionMode()
        {
            _selectionModeController.SetRouteSelectionMode();
        }

        /// <summary>
        /// Throws if no main model was ever set, because _mainModel is dereferenced. Static
        /// VisualActionsSuspender handlers, MappingEventManager handlers and ENC manager handlers
        /// are detached too, so a disposed control no longer reacts to them.
        /// </summary>
        public void Dispose()
        {
            ((INotifyCollectionChanged)_mainModel.Route.Legs).CollectionChanged -= MappingEventManager.InvokeLegsCollectionChanged;
            _mainModel.Route.Waypoints.CollectionChanged -= MappingEventManager.InvokeWaypointsCollectionChanged;
            _mainModel.Route.Waypoints.CollectionChanged -= OnRouteChanged;
            DataContextChanged -= OnDataContextChanged;
            SizeChanged -= OnSizeChanged;
            _mainModel.PropertyChanged -= OnMainModelPropertyChanged;
            MappingEventManager.PublicationsHighlightedChanged -= OnPublicationsHighlightedChanged;
            MappingEventManager.TurnValidationErrorsChanged -= OnTurnValidationErrorsChanged;
            VisualActionsSuspender.SuspendVisualActions -= OnSuspendVisualActions;
            VisualActionsSuspender.ResumeVisualActions -= OnResumeVisualActions;
            var sencManager = EncViewerLibrary.GetSencManager();
            sencManager.EncsInstalled -= OnEncsInstalled;
            sencManager.PermitsInstalled -= OnPermitsInstalled;

            // DataContextChanged was already detached, so clearing the data context next does not
            // reach OnDataContextChanged.
            _mainModel = null;
            DataContext = null;
        }

        private void BindRouteViewModelEvents()
        {
            // The handlers are detached from the route bound before, which the model may already
            // have replaced.
            if (_boundRoute != null)
            {
                ((INotifyCollectionChanged)_boundRoute.Legs).CollectionChanged -= MappingEventManager.InvokeLegsCollectionChanged;
                _boundRoute.Waypoints.CollectionChanged -= MappingEventManager.InvokeWaypointsCollectionChanged;
                _boundRoute.Waypoints.CollectionChanged -= OnRouteChanged;
            }
            // The new route is remembered before its handlers are attached, so the next call
            // detaches them from the correct route.
            _boundRoute = _mainModel.Route;

            // Reset followed by an Add of the whole collection at index 0 replays the current legs
            // to subscribers as if they had just been added.
            MappingEventManager.InvokeLegsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            MappingEventManager.InvokeLegsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _mainModel.Route.Legs, 0));

            MappingEventManager.InvokeWaypointsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            MappingEventManager.InvokeWaypointsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _mainModel.Route.Waypoints, 0));

            ((INotifyCollectionChanged)_mainModel.Route.Legs).CollectionChanged += MappingEventManager.InvokeLegsCollectionChanged;
            _mainModel.Route.Waypoints.CollectionChanged += MappingEventManager.InvokeWaypointsCollectionChanged;
            _mainModel.Route.Waypoints.CollectionChanged += OnRouteChanged;

            // Runs once at the end, after both collections are replayed and bound.
            _layerContainer.InvokeRouteChanged();
        }

        public List<PublicationInfo> HighlightedPublications
        {
            get { return _layerContainer.GetPublicationLayer().HighlightedPublications; }
        }

        /// <summary>
        /// Null while the pointer is off the map vertically, after it leaves the control, or when
        /// the world conversion fails.
        /// </summary>
        public Point? MousePositionWGS84 => _mouseData.MousePositionWGS84;

        /// <summary>
        /// The drag mode records which button started the current drag; None means no drag is in
        /// progress.
        /// </summary>
        public enum DragModeEnum
        {
            None = 0,
            Left = 1,
            Right = 2,
        }
    }
}
