/*
 * Finds the publications the current route touches and moves their coverage visuals into the
 * publication layer's highlighted container. The first waypoint is tested as a point and each leg
 * as line segments against the quad trees of highlighted, coverage and excluded visuals. Tests are
 * repeated with x shifted by one world width, so routes and coverages crossing the 0/1 wrap still
 * match. Publications no longer hit are moved back to the container that fits them. The new set is
 * stored on the layer, and an event is raised only when the set differs from the previous one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.Functions;
using Chartplanner.Mapping.Functions.HitTests;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Layers;
using Chartplanner.Model;
using ChartplannerMapping;
using ChartplannerMapping.Visuals;
using LineSegment = Chartplanner.Model.LineSegment;
using PublicationLayer = Chartplanner.Mapping.Layers.PublicationLayer;
using VisualState = ChartplannerMapping.Visuals.VisualState;

namespace Chartplanner.Mapping.HitTesting.HitTestables
{
	internal class PublicationRouteHitTestable : IRouteHitTestable
	{
		private readonly PublicationLayer _publicationLayer;
		private readonly MappingEventManager _mappingEventManager;
		private readonly LayerContainer _layerContainer;

		public PublicationRouteHitTestable(PublicationLayer publicationLayer, MappingEventManager mappingEventManager, LayerContainer layerContainer)
		{
			_publicationLayer = publicationLayer;
			_mappingEventManager = mappingEventManager;
			_layerContainer = layerContainer;
		}

		public void HitTestWayPointVisual(ContainerVisual waypointVisuals, ContainerVisual legVisuals, bool onlyVisibleLayers)
		{
			// Kept for the unhighlight step and for the change comparison at the end.
			var previousHitList = _publicationLayer.PublicationHitList;
			var hitList = new HashSet<Publication>();
			// With no waypoints there is no route, so everything previously highlighted is
			// unhighlighted and the stored hit list is cleared.
			if (waypointVisuals.Children.Count == 0)
			{
				foreach (var publication in previousHitList)
					Unhighlight(publication);
				_layerContainer.CanSelectFromRoute = false;
				_publicationLayer.UpdateContainerVisuals();
				_publicationLayer.SetPublicationHitList(hitList);
				// The new list is empty here, so the event fires only if the previous list had
				// entries.
				if (HasHitListChanged(hitList, previousHitList))
					_mappingEventManager.InvokePublicationsHighlightedChanged();
				return;
			}

			// Only the first waypoint is point-tested; the legs cover the rest of the route.
			var waypointVisual = (WaypointVisual)waypointVisuals.Children[0];
			var point = waypointVisual.ProjectedPoint;

			// For the highlighted container's own children, layer checks are skipped unless only
			// visible layers are wanted, so already-highlighted publications can stay hit after
			// their layer is disabled.
			HitTestRoutePoint(_publicationLayer.HighlightedVisuals, point, hitList, !onlyVisibleLayers);

			// A point outside 0 to 1 is also tested one world width back, so x = -0.1 is tested
			// again at 0.9.
			if (point.X < 0)
				HitTestRoutePoint(_publicationLayer.HighlightedVisuals, new Point(point.X + 1, point.Y), hitList);
			else if (point.X > 1)
				HitTestRoutePoint(_publicationLayer.HighlightedVisuals, new Point(point.X - 1, point.Y), hitList);

			HitTestQuadTreeNodeVisual(legVisuals, _publicationLayer.HighlightedVisuals, hitList);

			// Previous hits not found in the highlighted container are moved back out now. If the
			// coverage tests below find them again, the final loop highlights them again.
			foreach (var publication in previousHitList.Where(p => !hitList.Contains(p)))
				Unhighlight(publication);

			// Only enabled types and enabled layers are tested. Excluded visuals are point-tested
			// with layer checks skipped for their direct children.
			foreach (var publicationType in _publicationLayer.MainModel.PublicationTypes.Where(pt => pt.IsEnabled))
			{
				foreach (var layer in publicationType.Layers.Where(l => l.IsEnabled))
				{
					var coverageVisual = _publicationLayer.CoverageVisuals[layer];
					HitTestRoutePoint(coverageVisual, point, hitList);
					HitTestQuadTreeNodeVisual(legVisuals, coverageVisual, hitList);
				}

				HitTestRoutePoint(_publicationLayer.ExcludedVisuals, point, hitList, true);
				HitTestQuadTreeNodeVisual(legVisuals, _publicationLayer.ExcludedVisuals, hitList);
			}

			foreach (var publicationHit in hitList)
			{
				foreach (var v in _publicationLayer.CoverageVisualIndex[publicationHit])
				{
					// Skipping visuals that are already flagged keeps them from being detached and
					// re-added a second time.
					if (v.State.HasFlag(VisualState.Highlighted))
						continue;

					((QuadTreeNodeVisual)v.Parent).Children.Remove(v);
					v.State |= VisualState.Highlighted;
					_publicationLayer.HighlightedVisuals.AddMappingVisualChild(v);
				}
			}

			// Selecting from the route is allowed only when at least one publication is hit.
			_layerContainer.CanSelectFromRoute = hitList.Count > 0;

			_publicationLayer.UpdateContainerVisuals();
			_publicationLayer.SetPublicationHitList(hitList);
			if (HasHitListChanged(hitList, previousHitList))
				_mappingEventManager.InvokePublicationsHighlightedChanged();
		}

		/// <summary>
		/// A membership test in both directions, so {A,B} against {B,A} is unchanged, while {A}
		/// against {A,B} is changed.
		/// </summary>
		private bool HasHitListChanged(HashSet<Publication> hitList, HashSet<Publication> previousHitList)
		{
			return hitList.Any(p => !previousHitList.Contains(p))
				|| previousHitList.Any(p => !hitList.Contains(p));
		}

		/// <summary>
		/// Returns a visual to the container that fits it: selected publications go to the
		/// selected container, permit-holding ones to the excluded container, and all others go
		/// back to their layer's coverage container. Attention is cleared together with Highlighted.
		/// </summary>
		private void Unhighlight(Publication publication)
		{
			foreach (var v in _publicationLayer.CoverageVisualIndex[publication])
			{
				((QuadTreeNodeVisual)v.Parent).Children.Remove(v);
				v.State &= ~VisualState.Highlighted;
				v.State &= ~VisualState.Attention;
				if (publication.IsSelected)
					_publicationLayer.SelectedVisuals.AddMappingVisualChild(v);
				else if (publication.Permit != null)
					_publicationLayer.ExcludedVisuals.AddMappingVisualChild(v);
				else
					_publicationLayer.CoverageVisuals[v.Coverage.Layer].AddMappingVisualChild(v);
			}
		}

		/// <summary>
		/// Returns true on the first publication whose coverage geometry contains the point, so
		/// each call adds at most one publication. Publications already in hitList are skipped,
		/// which lets later calls on other containers add more.
		/// </summary>
		private bool HitTestRoutePoint(QuadTreeNodeVisual quadTreeNodeVisual, Point point, HashSet<Publication> hitList, bool ignoreLayer = false)
		{
			foreach (Visual visual in quadTreeNodeVisual.Children)
			{
				var publicationVisual = visual as PublicationVisual;
				if (publicationVisual == null)
					continue;

				var bounds = publicationVisual.Bounds;
				// The visual's bounds give a cheap rejection before the exact geometry test.
				if (!bounds.Contains(point))
					continue;

				var coverage = publicationVisual.Coverage;
				var layer = coverage.Layer;
				// Skipped when the layer or its type is disabled, unless ignoreLayer is set.
				if (!(layer.IsEnabled && layer.Type.IsEnabled) && !ignoreLayer)
					continue;
				var publication = coverage.Publication;
				if (hitList.Contains(publication))
					continue;
				foreach (var geometry in publicationVisual.ProjectedCoverage)
				{
					bounds = geometry.Bounds;
					if (bounds.Contains(point) && PointHitTest.HitTest(geometry, point))
					{
						hitList.Add(publication);
						return true;
					}

					bounds = geometry.Bounds;
					// Geometry extending left of 0 is also tested against the point shifted left.
					// A point at 0.95 is tested as -0.05 against a geometry spanning -0.1 to 0.05.
					if (bounds.Left < 0)
					{
						var newPoint = new Point(point.X - 1, point.Y);
						bounds = geometry.Bounds;
						if (bounds.Contains(newPoint) && PointHitTest.HitTest(geometry, newPoint))
						{
							hitList.Add(publication);
							return true;
						}
					}

					bounds = geometry.Bounds;
					// Geometry extending past 1 is tested against the point shifted right, so 0.02
					// is tested as 1.02.
					if (bounds.Right > 1)
					{
						var newPoint = new Point(point.X + 1, point.Y);
						bounds = geometry.Bounds;
						if (bounds.Contains(newPoint) && PointHitTest.HitTest(geometry, newPoint))
						{
							hitList.Add(publication);
							return true;
						}
					}
				}
			}

			var childNodes = quadTreeNodeVisual.ChildNodes;
			if (childNodes == null)
				return false;

			// Descends only into the first child node whose bounds contain the point, and returns
			// that node's result. Layer checks always apply during this descent.
			foreach (var node in childNodes)
			{
				if (node == null)
					continue;

				var bounds = node.Bounds;
				if (!bounds.Contains(point))
					continue;

				return HitTestRoutePoint(node, point, hitList);
			}

			return false;
		}

		private void HitTestQuadTreeNodeVisual(ContainerVisual legVisuals, QuadTreeNodeVisual quadTreeNodeVisual, HashSet<Publication> hitList)
		{
			// Every child must be a LegVisual for the cast, and each leg needs at least one
			// projected point. Each pair of consecutive points is tested as a segment. A segment
			// reaching below 0 is also tested shifted right by 1, and one reaching past 1 is
			// tested shifted left by 1; only one of these two shifts is applied per segment.
			foreach (var legVisual in legVisuals.Children.Cast<LegVisual>())
			{
				var projectedPoints = legVisual.ProjectedPoints;
				var previousPoint = projectedPoints[0];
				var count = projectedPoints.Count;
				for (var index = 1; index < count; index++)
				{
					var currentPoint = projectedPoints[index];
					HitTestLineSegment(quadTreeNodeVisual, new LineSegment(previousPoint, currentPoint), hitList);
					if (previousPoint.X < 0 || currentPoint.X < 0)
					{
						var start = new Point(previousPoint.X + 1.0, previousPoint.Y);
						var end = new Point(currentPoint.X + 1.0, currentPoint.Y);
						var lineSegment = new LineSegment(start, end);
						HitTestLineSegment(quadTreeNodeVisual, lineSegment, hitList);
					}
					else if (previousPoint.X > 1 || currentPoint.X > 1)
					{
						var start = new Point(previousPoint.X - 1.0, previousPoint.Y);
						var end = new Point(currentPoint.X - 1.0, currentPoint.Y);
						var lineSegment = new LineSegment(start, end);
						HitTestLineSegment(quadTreeNodeVisual, lineSegment, hitList);
					}

					previousPoint = currentPoint;
				}
			}
		}

		/// <summary>
		/// Unlike the point test, this visits every publication visual in the node and descends
		/// into every child node the segment intersects, so one call can add many publications.
		/// </summary>
		private void HitTestLineSegment(QuadTreeNodeVisual quadTreeNodeVisual, LineSegment lineSegment, HashSet<Publication> hitList, bool ignoreLayers = false)
		{
			foreach (var child in quadTreeNodeVisual.Children)
			{
				if (!(child is PublicationVisual))
					continue;
				var publicationVisual = (PublicationVisual)child;
				var coverage = publicationVisual.Coverage;
				var layer = coverage.Layer;
				if (!(layer.IsEnabled && layer.Type.IsEnabled) && !ignoreLayers)
					continue;
				var publication = coverage.Publication;
				if (hitList.Contains(publication)) continue;
				AddHitTestPublication(lineSegment, publicationVisual, publication, hitList);
			}

			var childNodes = quadTreeNodeVisual.ChildNodes;
			if (childNodes == null)
				return;
			foreach (var node in childNodes)
			{
				if (node == null) continue;
				if (lineSegment.IntersectsWith(node.Bounds))
				{
					HitTestLineSegment(node, lineSegment, hitList);
				}
			}
		}

		/// <summary>
		/// Filters in stages: the visual's bounds, then each geometry's bounds, then the exact
		/// LineSegmentHitTest. The HashSet ignores repeated adds when several geometries of the
		/// same publication are hit.
		/// </summary>
		private void AddHitTestPublication(LineSegment lineSegment, PublicationVisual coverageVisual, Publication publication, HashSet<Publication> hitList)
		{
			if (!lineSegment.IntersectsWith(coverageVisual.Bounds))
				return;

			foreach (var geometry in coverageVisual.ProjectedCoverage)
			{
				if (!lineSegment.IntersectsWith(geometry.Bounds))
					continue;
				if (LineSegmentHitTest.HitTest(geometry, lineSegment))
					hitList.Add(publication);
			}
		}
	}
}
