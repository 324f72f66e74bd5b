/*
 * Shows ports on the map grouped by Portsize; each group appears once the zoom level reaches the
 * threshold for that size. OnMainModelChanged builds one QuadTreeNodeVisual per Portsize value and
 * fills it with a PortVisual for each port the data manager returns. OnUpdateVisuals then adds or
 * removes those nodes in the layer's ScalingVectorContainerVisual. _portVisuals stays null until
 * MainModelChanged has fired, so UpdateVisiblePorts needs that event to come first. The layer
 * offers no hit testing.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ChartplannerMapping.Visuals;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Mapping.HitTesting.HitTestables;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Visuals.ContainerVisuals;
using Chartplanner.Model;

#endregion

namespace Chartplanner.Mapping.Layers
{
    internal class PortLayer : ILayer
    {
        private readonly ScalingVectorContainerVisual _scalingVectorContainerVisual;
        private readonly MapView _mapView;
        /// <summary>
        /// Indexed by (int)Portsize, so it needs one entry per enum value, and those values must
        /// run from 0 to 3. Entry i is the lowest zoom level at which ports of that size are shown.
        /// </summary>
        private static readonly double[] _minZoomLevelForPorts = { 9, 8, 6, 3 };

        private SortedList<Portsize, QuadTreeNodeVisual> _portVisuals;

        public PortLayer(MapView mapView, SuspensionManager suspensionManager, MappingEventManager mappingEventManager)
        {
            _mapView = mapView;
            _scalingVectorContainerVisual = new ScalingVectorContainerVisual(_mapView, suspensionManager);
            mappingEventManager.UpdatingVisuals += OnUpdateVisuals;
            mappingEventManager.MainModelChanged += OnMainModelChanged;
        }

        public ContainerVisual GetMappingContainerVisual()
        {
            return _scalingVectorContainerVisual;
        }

        public bool TryGetPointHitTestable(out IPointHitTestable pointHitTestable)
        {
            pointHitTestable = null;
            return false;
        }

        public bool TryGetAreaHitTestable(out IAreaHitTestable areaHitTestable)
        {
            areaHitTestable = null;
            return false;
        }

        public bool TryGetRouteHitTestable(out HitTesting.Interfaces.IRouteHitTestable routeHitTestable)
        {
            routeHitTestable = null;
            return false;
        }

        public bool TryGetTopVisualHitTestable(out HitTesting.Interfaces.ITopVisualHitTestable topVisualHitTest)
        {
            topVisualHitTest = null;
            return false;
        }

        public void OnUpdateVisuals(object sender, EventArgs args)
        {
            UpdateVisiblePorts(_mapView.ZoomLevel.Value);
        }

        /// <summary>
        /// A node is created for every Portsize value before any port is added, so the lookup by
        /// port.Size below finds an entry for each size the enum defines.
        /// </summary>
        private void OnMainModelChanged(object sender, MainModelEventArgs args)
        {
            Array portsizes = typeof(Portsize).GetEnumValues();
            _portVisuals = new SortedList<Portsize, QuadTreeNodeVisual>(portsizes.Length);
            foreach (Portsize portsize in portsizes)
            {
                _portVisuals.Add(portsize, new QuadTreeNodeVisual(new Rect(new Size(1, 1)), 64));
            }
            IDataManager dataManager = new DataManagerFactory().DataManager;
            var ports = dataManager.GetPorts();
            foreach (Port port in ports)
            {
                _portVisuals[port.Size].AddMappingVisualChild(new PortVisual(port));
            }
        }

        private void UpdateVisiblePorts(double zoomLevel)
        {
            VisualCollection children = _scalingVectorContainerVisual.Children;

            foreach (Portsize portsize in typeof(Portsize).GetEnumValues())
            {
                QuadTreeNodeVisual portVisual = _portVisuals[portsize];
                // Example: at zoom level 7, the sizes with thresholds 9 and 8 (indexes 0 and 1)
                // are removed, and those with 6 and 3 (indexes 2 and 3) are added. A level equal
                // to the threshold counts as visible. The Contains checks keep each node in the
                // children at most once.
                if (_minZoomLevelForPorts[(int)portsize] > zoomLevel)
                {
                    if (children.Contains(portVisual)) { children.Remove(portVisual); }
                }
                else
                {
                    if (!children.Contains(portVisual)) { children.Add(portVisual); }
                }
            }
        }
    }
}
