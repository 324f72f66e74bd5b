/*
 * Clears the Highlighted status across the route layer. It then runs WPF visual-tree hit testing
 * on the layer's container visual, reporting each hit to the caller's callback.
 */
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping.Functions;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Layers;

namespace Chartplanner.Mapping.HitTesting.HitTestables
{
	internal class RouteTopVisualHitTestable : ITopVisualHitTestable
	{
		private readonly RouteLayer _routeLayer;

		public RouteTopVisualHitTestable(RouteLayer routeLayer)
		{
			_routeLayer = routeLayer;
		}

		public void HitTest(Point point, HitTestResultCallback hitTestResultCallback)
		{
			_routeLayer.ResetStatus(Functions.VisualState.Highlighted);
			// The point is moved into the container's coordinate space by subtracting its offset,
			// so (100,50) with offset (20,10) is tested at (80,40). With no filter callback, every
			// visual in the tree is considered.
			VisualTreeHelper.HitTest(_routeLayer.GetMappingContainerVisual(), null, hitTestResultCallback, new PointHitTestParameters(point - _routeLayer.GetMappingContainerVisual().Offset));
		}
	}
}
