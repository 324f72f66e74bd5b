/*
 * Owns the ordered stack of map layers and routes tooltip, point, route and area hit tests through
 * them. The constructor builds the layers once. On every hit-test call the matching private method
 * asks each layer which kind of hit-testable it offers and passes the gathered list to one shared
 * HitTestController. That controller's last hit drives the highlight and the tooltip events. Route
 * changes and tooltip updates are not run while route changes or visual actions are suspended; a
 * flag is set instead. The ENC layer exists only when its library reports a valid license, so the
 * ENC members handle its absence.
 */
using Chartplanner.EncViewer;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.Debugging;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Mapping.HitTesting;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Layers;
using ChartplannerMapping.Visuals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Chartplanner.Mapping
{
    /// <summary>
    /// Class for containing all layers of the mapping control
    /// </summary>
    internal class LayerContainer
    {
        #region Fields

        private readonly SuspensionManager _suspensionManager;
        private readonly MouseData _mouseData;
        private readonly MappingEventManager _mappingEventManager;
        /// <summary>
        /// One controller serves all hit tests. It also remembers the visual found by the last
        /// tooltip hit test, which UpdateHighlightsAndTooltips compares against.
        /// </summary>
        private readonly HitTestController _hitTestController = new HitTestController();
        private bool _canSelectFromRoute;
        private bool _canDoRouteCheck;
        /// <summary>
        /// Null when no valid ENC license was found at construction; the ENC members below then do
        /// nothing or report false.
        /// </summary>
        private readonly EncLayer _encLayer;

        #endregion // Fields

        #region Events

        public event EventHandler CanSelectFromRouteChanged;
        public event EventHandler CanDoRouteCheckChanged;

        #endregion // Events

        #region Properties

        /// <summary>
        /// Filled once by the constructor. Its order is the order in which the hit-testable lists
        /// are collected from the layers.
        /// </summary>
        public ICollection<ILayer> Layers { get; }

        /// <summary>
        /// Gets or sets whether hittests are suspended.
        /// </summary>
        public bool SuspendHitTests
        {
            get => _hitTestController.SuspendHitTests;
            set => _hitTestController.SuspendHitTests = value;
        }

        /// <summary>
        /// Gets whether the user can select something from the route. So not the background image.
        /// </summary>
        public bool CanSelectFromRoute
        {
            get => _canSelectFromRoute;
            set
            {
                // The event is raised only on a real change, so setting the same value twice fires
                // nothing.
                if (_canSelectFromRoute != value)
                {
                    _canSelectFromRoute = value;
                    CanSelectFromRouteChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        public bool CanDoRouteCheck
        {
            get => _canDoRouteCheck;
            set
            {
                // Follows the same change-only rule as CanSelectFromRoute.
                if (_canDoRouteCheck != value)
                {
                    _canDoRouteCheck = value;
                    CanDoRouteCheckChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        public MappingVisual LastHitMappingVisual => _hitTestController.LastHitMappingVisual;

        public bool IsEncLayerEnabled
        {
            // Without a licensed ENC layer this reads false and the setter is ignored.
            get => _encLayer?.IsEnabled ?? false;
            set
            {
                if (_encLayer != null)
                {
                    _encLayer.IsEnabled = value;
                }
            }
        }
        #endregion // Properties

        #region Constructors

        public LayerContainer(
            MapView mapView,
            SuspensionManager suspensionManager,
            MouseData mouseData,
            MappingEventManager mappingEventManager,
            LegsManager legsManager)
        {
            _suspensionManager = suspensionManager;
            _mouseData = mouseData;
            _mappingEventManager = mappingEventManager;

            Layers = new List<ILayer>();

            // Created before the list is filled because the PublicationLayer below needs a
            // reference to it.
            var routeLayer = new RouteLayer(mapView, this, _mappingEventManager, _suspensionManager, legsManager);

            Layers.Add(new WorldMapLayer(mapView, _suspensionManager));
            Layers.Add(new TssLayer(mapView, _suspensionManager, _mappingEventManager));
            Layers.Add(new PortLayer(mapView, _suspensionManager, _mappingEventManager));
            // The license is checked only here; if a license appears after construction, no ENC
            // layer is added.
            if (EncViewerLibrary.HasValidLicense())
            {
                _encLayer = new EncLayer(mapView, _suspensionManager, mappingEventManager);
                Layers.Add(_encLayer);
            }
            Layers.Add(new KmlVectorLayer(mapView, _suspensionManager, _mappingEventManager));
            Layers.Add(new KmlScreenOverlayLayer(mapView, _suspensionManager, _mappingEventManager));
            Layers.Add(new PublicationLayer(mapView, routeLayer, _mappingEventManager, _suspensionManager, this));
            Layers.Add(routeLayer);
            Layers.Add(new AreaSelectionLayer(_mappingEventManager));
        }

        #endregion // Constructors

        #region Public Methods

        public void RenderEncLayer()
        {
            _encLayer?.Render();
        }

        public PublicationLayer GetPublicationLayer()
        {
            // First throws InvalidOperationException if Layers holds no PublicationLayer; the
            // constructor always adds one.
            return Layers.First(l => l is PublicationLayer) as PublicationLayer;
        }

        public void InvokeRouteChanged()
        {
            // While route changes are suspended only a flag is recorded, and none of the hit
            // testing or events below run.
            if (_suspensionManager.RouteChangesAreSuspended)
            {
                _suspensionManager.RouteChangedWhileSuspended = true;
            }
            else
            {
                PerformanceDebugging.TrackMethodCalls();

                // Clearing the last hit first makes UpdateHighlightsAndTooltips treat any visual
                // now under the mouse as new, so its tooltip event is raised again after the route
                // changed.
                _hitTestController.ResetLastHitMappingVisual();
                UpdateHighlightsAndTooltips();

                _mappingEventManager.InvokeRouteHitTest();
                _mappingEventManager.InvokeRouteChanged();
            }
        }

        public void UpdateHighlightsAndTooltips()
        {
            // VisualActionsSuspended is true while any VisualActionsSuspender is undisposed. In
            // that case the request is kept in a flag instead of hit testing now.
            if (VisualActionsSuspender.VisualActionsSuspended)
            {
                _suspensionManager.RequireUpdateHightLightsAndToolTips = true;
                return;
            }

            PerformanceDebugging.TrackMethodCalls();

            // The previous hit is captured before ToolTipHitTest replaces LastHitMappingVisual, so
            // the code can tell whether the mouse moved to another visual.
            var lastHitMappingVisual = LastHitMappingVisual;

            // Tests the last known mouse position against the layers' top-visual hit-testables.
            _hitTestController.ToolTipHitTest(_mouseData.LastMousePosition, GetTopVisualHitTestables());

            // Nothing under the mouse: the temporary popup is asked to close and no highlight is
            // set.
            if (LastHitMappingVisual == null)
            {
                _mappingEventManager.InvokeCloseTempPopup();
                return;
            }

            // The OR keeps the visual's other state flags while adding Highlighted.
            LastHitMappingVisual.State |= ChartplannerMapping.Visuals.VisualState.Highlighted;

            // Compared by reference, so staying over the same visual sets the highlight again but
            // raises no new tooltip event.
            if (!ReferenceEquals(LastHitMappingVisual, lastHitMappingVisual))
            {
                _mappingEventManager.InvokeUpdateToolTip(LastHitMappingVisual);
            }
        }

        public void PointHitTest(HitTestTarget hitTestTarget, Point point)
        {
            // Each hit-test entry builds a fresh list from the layers, so what each layer offers
            // is read at call time.
            _hitTestController.PointHitTest(hitTestTarget, point, GetPointHitTestables());
        }

        public void RouteHitTest(RouteLayer routeLayer, bool onlyVisibleLayers)
        {
            _hitTestController.RouteHitTest(routeLayer, onlyVisibleLayers, GetRouteHitTestables());
        }

        public void AreaHitTest(HitTestTarget hitTestTarget, Rect rect)
        {
            _hitTestController.AreaHitTest(hitTestTarget, rect, GetAreaHitTestables());
        }

        #endregion

        #region Private Methods

        #region Methods That Return Hit Testables

        private ICollection<IAreaHitTestable> GetAreaHitTestables()
        {
            var areaHitTestables = new List<IAreaHitTestable>();

            // Layers whose TryGetAreaHitTestable returns false are skipped; when no layer offers
            // one, an empty list is passed on.
            foreach (var layer in Layers)
            {
                if (layer.TryGetAreaHitTestable(out var areaHitTestable))
                {
                    areaHitTestables.Add(areaHitTestable);
                }
            }

            return areaHitTestables;
        }

        private ICollection<IPointHitTestable> GetPointHitTestables()
        {
            var pointHitTestables = new List<IPointHitTestable>();

            // Uses the same opt-in collection as GetAreaHitTestables, here for point hit tests.
            foreach (var layer in Layers)
            {
                if (layer.TryGetPointHitTestable(out var pointHitTestable))
                {
                    pointHitTestables.Add(pointHitTestable);
                }
            }

            return pointHitTestables;
        }

        private ICollection<IRouteHitTestable> GetRouteHitTestables()
        {
            var routeHitTestables = new List<IRouteHitTestable>();

            // Uses the same opt-in collection, here for route hit tests.
            foreach (var layer in Layers)
            {
                if (layer.TryGetRouteHitTestable(out var routeHitTestable))
                {
                    routeHitTestables.Add(routeHitTestable);
                }
            }

            return routeHitTestables;
        }

        private ICollection<ITopVisualHitTestable> GetTopVisualHitTestables()
        {
            var topVisualHitTestables = new List<ITopVisualHitTestable>();

            // Uses the same opt-in collection, here for the tooltip hit test.
            foreach (var layer in Layers)
            {
                if (layer.TryGetTopVisualHitTestable(out var topVisualHitTestable))
                {
                    topVisualHitTestables.Add(topVisualHitTestable);
                }
            }

            return topVisualHitTestables;
        }

        #endregion // Methods That Return Hit Testables

        #endregion // Private Methods
    }    
}
