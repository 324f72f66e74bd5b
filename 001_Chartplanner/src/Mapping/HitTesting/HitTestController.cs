/*
 * Runs or defers map hit tests of four kinds: point, area, route and tooltip. Each public test
 * first calls ShouldPerformHitTest. While SuspendHitTests is true, the call only stores its
 * arguments in the ...ToResume fields and marks its kind as pending. When SuspendHitTests changes,
 * ExecuteHitTests replays each pending kind once with the latest stored arguments. The actual hit
 * testing is delegated to the testables passed in; the controller keeps only the last area
 * rectangle, which area tests use to find what changed, and the topmost MappingVisual from the
 * last tooltip test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping.Debugging;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Layers;
using Chartplanner.Model;
using ChartplannerMapping.Visuals;

namespace Chartplanner.Mapping.HitTesting
{
    internal class HitTestController
    {
        /// <summary>
        /// Kinds deferred while suspended. As a set, repeated calls of one kind are replayed once,
        /// with the arguments of the last call.
        /// </summary>
        private readonly HashSet<HitTestKind> _requireHitTestKinds = new HashSet<HitTestKind>();
        private bool _onlyVisibleLayers;
        /// <summary>
        /// Previous area, passed to area testables so they can work on the strips that entered or
        /// left. A point test also sets it, to a zero-size rectangle at the point.
        /// </summary>
        private Rect _lastRect;

        /// <summary>
        /// Starts suspended, so no test runs until the property is first set to false.
        /// </summary>
        private bool _suspendHitTests = true;

        private Rect _areaHitTestRectToResume;

        private Point _pointHitTestPointToResume;

        private Point _toolTipHitTestPointToResume;

        private RouteLayer _routeLayer;

        private HitTestTarget _hitTestTargetToResume;

        private ICollection<IAreaHitTestable> _areaHitTestablesToResume;

        private ICollection<IPointHitTestable> _pointHitTestablesToResume;

        private ICollection<IRouteHitTestable> _routeHitTestablesToResume;

        private ICollection<ITopVisualHitTestable> _topVisualHitTestablesToResume;

        /// <summary>
        /// Starts true, so the first change of SuspendHitTests always calls ExecuteHitTests. With
        /// no pending kinds that call does nothing.
        /// </summary>
        private bool _requireHitTests = true;

        public MappingVisual LastHitMappingVisual { get; private set; }

        /// <summary>
        /// Filled by MappingHitTestCallback during a tooltip test and replaced at the start of each
        /// one.
        /// </summary>
        private List<MappingVisual> _mappingHitList = new List<MappingVisual>();

        public bool SuspendHitTests
        {
            get
            {
                return _suspendHitTests;
            }
            set
            {
                // Only a real change of value replays pending tests; assigning the current value
                // again does nothing.
                if (_suspendHitTests != value)
                {
                    _suspendHitTests = value;
                    if (_requireHitTests)
                    {
                        ExecuteHitTests();
                        _requireHitTests = false;
                    }
                }
            }
        }

        public void ResetLastHitMappingVisual()
        {
            LastHitMappingVisual = null;
        }

        [ShouldBeCalledOncePerUserAction]
        public void PointHitTest(HitTestTarget hitTestTarget, Point point, ICollection<IPointHitTestable> pointHitTestables)
        {
            if (!ShouldPerformHitTest(HitTestKind.Point))
            {
                // Deferred: only the latest point and testables are kept, and ExecuteHitTests
                // later passes them back into this same method.
                _hitTestTargetToResume = hitTestTarget;
                _pointHitTestPointToResume = point;
                _pointHitTestablesToResume = pointHitTestables;

                return;
            }

            PerformanceDebugging.TrackMethodCalls();

            foreach (var hitTestable in pointHitTestables)
            {
                hitTestable.HitTestTarget(hitTestTarget, point);
                // Set inside the loop, so with no testables _lastRect keeps its old value.
                // Otherwise the next area test compares against a zero-size rectangle at this
                // point.
                _lastRect = new Rect(point, point);
            }
        }

        [ShouldBeCalledOncePerUserAction]
        public void ToolTipHitTest(Point point, ICollection<ITopVisualHitTestable> topVisualHitTestables)
        {
            if (!ShouldPerformHitTest(HitTestKind.ToolTip))
            {
                _toolTipHitTestPointToResume = point;
                _topVisualHitTestablesToResume = topVisualHitTestables;

                // Cleared at once so no earlier visual is reported while the tooltip test waits.
                LastHitMappingVisual = null;

                return;
            }

            PerformanceDebugging.TrackMethodCalls();

            // A fresh list for each test, so hits never carry over from one tooltip test to the
            // next.
            _mappingHitList = new List<MappingVisual>();

            foreach (var topVisualHitTestable in topVisualHitTestables)
            {
                // Each testable reports hits through MappingHitTestCallback, which appends them to
                // _mappingHitList in the order they arrive.
                topVisualHitTestable.HitTest(point, MappingHitTestCallback);
            }

            if (_mappingHitList.Any())
            {
                // WPF reports point hits from the top of the z-order down. Index 0 is therefore
                // the topmost visual from the first testable in the collection that hit anything.
                LastHitMappingVisual = _mappingHitList[0];
            }
            else
            {
                LastHitMappingVisual = null;
            }
        }

        [ShouldBeCalledOncePerUserAction]
        public void RouteHitTest(RouteLayer routeLayer, bool onlyVisibleLayers, ICollection<IRouteHitTestable> routeHitTestables)
        {
            if (!ShouldPerformHitTest(HitTestKind.Route))
            {
                _routeLayer = routeLayer;
                _onlyVisibleLayers = onlyVisibleLayers;
                _routeHitTestablesToResume = routeHitTestables;

                return;
            }

            PerformanceDebugging.TrackMethodCalls();

            foreach (var hitTestable in routeHitTestables)
            {
                // Waypoint and leg visuals are read from the layer at call time. A deferred call
                // stores only the layer, so a replay uses the visuals the layer holds then.
                hitTestable.HitTestWayPointVisual(routeLayer.WaypointVisuals, routeLayer.LegVisuals, onlyVisibleLayers);
            }
        }

        [ShouldBeCalledOncePerUserAction]
        public void AreaHitTest(HitTestTarget hitTestTarget, Rect rect, ICollection<IAreaHitTestable> areaHitTestables)
        {
            if (!ShouldPerformHitTest(HitTestKind.Area))
            {
                _hitTestTargetToResume = hitTestTarget;
                _areaHitTestRectToResume = rect;
                _areaHitTestablesToResume = areaHitTestables;

                return;
            }

            PerformanceDebugging.TrackMethodCalls();

            foreach (var hitTestable in areaHitTestables)
            {
                // Each testable also gets the previous rectangle, so it can limit its work to the
                // strips between the two rectangles.
                hitTestable.HitTestRect(hitTestTarget, rect, _lastRect);
            }

            // Updated only after all testables ran, so every one of them sees the same previous
            // rectangle.
            _lastRect = rect;
        }

        private HitTestResultBehavior MappingHitTestCallback(HitTestResult result)
        {
            // Hits that are not a MappingVisual are ignored. Continue keeps WPF reporting every
            // visual under the point, not just the first.
            if (result.VisualHit is MappingVisual visual)
            {
                _mappingHitList.Add(visual);
            }

            return HitTestResultBehavior.Continue;
        }

        private void ExecuteHitTests()
        {
            // Replay order is fixed. Point runs before area, so a replayed point test sets
            // _lastRect to its zero-size rectangle before the replayed area test reads it as the
            // previous area.
            if (_requireHitTestKinds.Contains(HitTestKind.Point))
            {
                PointHitTestResume();
                _requireHitTestKinds.Remove(HitTestKind.Point);
            }

            if (_requireHitTestKinds.Contains(HitTestKind.Area))
            {
                AreaHitTestResume();
                _requireHitTestKinds.Remove(HitTestKind.Area);
            }

            if (_requireHitTestKinds.Contains(HitTestKind.Route))
            {
                RouteHitTestResume();
                _requireHitTestKinds.Remove(HitTestKind.Route);
            }

            if (_requireHitTestKinds.Contains(HitTestKind.ToolTip))
            {
                ToolTipHitTestResume();
                _requireHitTestKinds.Remove(HitTestKind.ToolTip);
            }
        }

        private bool ShouldPerformHitTest(HitTestKind hitTestType)
        {
            // The kind is recorded on every deferred call; the set drops duplicates.
            if (_suspendHitTests)
            {
                _requireHitTests = true;
                _requireHitTestKinds.Add(hitTestType);
                return false;
            }

            return true;
        }

        private void PointHitTestResume()
        {
            PointHitTest(_hitTestTargetToResume, _pointHitTestPointToResume, _pointHitTestablesToResume);
        }

        private void AreaHitTestResume()
        {
            AreaHitTest(_hitTestTargetToResume, _areaHitTestRectToResume, _areaHitTestablesToResume);
        }

        private void RouteHitTestResume()
        {
            RouteHitTest(_routeLayer, _onlyVisibleLayers, _routeHitTestablesToResume);
        }

        private void ToolTipHitTestResume()
        {
            ToolTipHitTest(_toolTipHitTestPointToResume, _topVisualHitTestablesToResume);
        }
    }
}
