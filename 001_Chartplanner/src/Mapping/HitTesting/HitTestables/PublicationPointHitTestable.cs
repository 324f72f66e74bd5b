/*
 * Updates the highlighted chart publications for a single point. It first tests the highlighted
 * and attention visuals. It then returns previous hits that are no longer hit, or are selected, to
 * their native containers, and tests the normal and excluded containers if the target asks for
 * them. Publications seen under the point are gathered in the layer's SelectedPublicationHitList.
 * From that list every NP or ADP publication is chosen, plus the one with the smallest coverage,
 * with a further pass over selected visuals when the target includes Selected. The chosen
 * publications move into the highlighted container, route selection is enabled when any were hit,
 * and an event fires if the hit list changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Layers;
using Chartplanner.Mapping.Visuals.ContainerVisuals;
using Chartplanner.Model;
using ChartplannerMapping.Visuals;

namespace Chartplanner.Mapping.HitTesting.HitTestables
{
    internal class PublicationPointHitTestable : IPointHitTestable
    {
        private readonly Layers.PublicationLayer _publicationLayer;
        private readonly MappingEventManager _mappingEventManager;
        private readonly LayerContainer _layerContainer;

        public PublicationPointHitTestable(Layers.PublicationLayer publicationLayer, MappingEventManager mappingEventManager, LayerContainer layerContainer)
        {
            _publicationLayer = publicationLayer;
            _mappingEventManager = mappingEventManager;
            _layerContainer = layerContainer;
        }

        public void HitTestTarget(HitTestTarget hitTestTarget, Point point)
        {
            HashSet<Publication> prevHitList = _publicationLayer.PublicationHitList;

            var hitList = new HashSet<Publication>();

            // The callback records every publication under the point in this list, so the list is
            // emptied before the first pass.
            _publicationLayer.ResetSelectedPublicationHitList();

            // At this stage hitList receives only publications whose hit visual carries the
            // Attention flag; all others go into SelectedPublicationHitList.
            PerformHitTest(_publicationLayer.HighlightedVisuals, point, hitList);
            PerformHitTest(_publicationLayer.AttentionVisuals, point, hitList);


            // Runs before the normal and excluded pass, so visuals of previous hits that are not
            // kept are already back in their native containers when that pass tests them.
            foreach (var publication in prevHitList)
            {
                // Selected publications are restored even when hit, so their visuals return to
                // SelectedVisuals.
                if (!hitList.Contains(publication) || publication.IsSelected)
                {
                    foreach (var visual in _publicationLayer.CoverageVisualIndex[publication])
                    {
                        ((QuadTreeNodeVisual)visual.Parent).Children.Remove(visual);
                        visual.State &= ~ChartplannerMapping.Visuals.VisualState.Highlighted;
                        visual.State &= ~ChartplannerMapping.Visuals.VisualState.Attention;

                        if (publication.IsSelected)
                        {
                            _publicationLayer.SelectedVisuals.AddMappingVisualChild(visual);
                        }
                        else if (publication.Permit != null)
                        {
                            _publicationLayer.ExcludedVisuals.AddMappingVisualChild(visual);
                        }
                        else
                        {
                            _publicationLayer.CoverageVisuals[visual.Coverage.Layer].AddMappingVisualChild(visual);
                        }
                    }
                }
            }

            if (hitTestTarget.HasFlag(Chartplanner.Mapping.HitTesting.HitTestTarget.Normal))
            {
                PerformHitTest(_publicationLayer.PublicationContainerVisual, point, hitList);
                PerformHitTest(_publicationLayer.ExcludedVisuals, point, hitList);
            }

            // ToList takes a snapshot, because the loop removes from the list it reads. NP and ADP
            // publications are all added, not only the smallest.
            foreach (var selectedNpOrAdpHitListPublication in _publicationLayer.SelectedPublicationHitList.Where(p => p.Type.Name == "NP" || p.Type.Name == "ADP").ToList())
            {
                hitList.Add(selectedNpOrAdpHitListPublication);
                _publicationLayer.SelectedPublicationHitList.Remove(selectedNpOrAdpHitListPublication);
            }

            // The unselected publications left in the list supply at most one more hit.
            AddPublicationsToHitList(hitTestTarget, point, hitList);
            HighlightHitPublications(hitList);

            // True whenever at least one publication ends up in the hit list.
            _layerContainer.CanSelectFromRoute = hitList.Count > 0;

            _publicationLayer.UpdateContainerVisuals();
            _publicationLayer.SetPublicationHitList(hitList);

            if (HasHitListChanged(prevHitList, hitList))
            {
                _mappingEventManager.InvokePublicationsHighlightedChanged();
            }
        }

        private void AddPublicationsToHitList(HitTestTarget hitTestTarget, Point point, HashSet<Publication> hitList)
        {
            AddPublicationWithSmallestCoverageToHitList(_publicationLayer.SelectedPublicationHitList, hitList);

            if (hitTestTarget.HasFlag(Chartplanner.Mapping.HitTesting.HitTestTarget.Selected))
            {
                // Cleared so the second pick considers only publications found among selected and
                // attention visuals.
                _publicationLayer.ResetSelectedPublicationHitList();
                PerformHitTest(_publicationLayer.SelectedVisuals, point, hitList);
                PerformHitTest(_publicationLayer.AttentionVisuals, point, hitList);

                AddPublicationWithSmallestCoverageToHitList(_publicationLayer.SelectedPublicationHitList, hitList, true);
            }
        }

        private void AddPublicationWithSmallestCoverageToHitList(List<Publication> publications, HashSet<Publication> hitList, bool allowSelected = false)
        {
            Publication selectedPublication = SelectPublicationWithSmallestCoverage(publications, allowSelected);

            if (selectedPublication != null && !hitList.Contains(selectedPublication))
            {
                hitList.Add(selectedPublication);
            }
        }

        private Publication SelectPublicationWithSmallestCoverage(List<Publication> publications, bool allowSelected = false)
        {
            Publication selectedPublication = null;
            // MinValue makes the first geometry of the first eligible publication always win. If
            // no publication is eligible or has a geometry, the result is null.
            var surface = double.MinValue;

            foreach (var publication in publications)
            {
                if (publication.IsSelected && !allowSelected)
                {
                    continue;
                }

                foreach (var geometry in publication.Coverages.SelectMany(c => c.Geometries))
                {
                    // The score is the reciprocal of the bounding box area, so the largest score
                    // means the smallest box. A 2 by 5 box scores 0.1 and beats a 4 by 4 box at
                    // 0.0625. A zero-width or zero-height box scores infinity, and a tie keeps the
                    // earlier publication.
                    double newSurface = (1 / geometry.Bounds.Height) * (1 / geometry.Bounds.Width);
                    if (newSurface > surface)
                    {
                        surface = newSurface;

                        selectedPublication = publication;
                    }
                }
            }

            return selectedPublication;
        }

        private void HighlightHitPublications(HashSet<Publication> hitList)
        {
            foreach (var publication in hitList)
            {
                foreach (var visual in _publicationLayer.CoverageVisualIndex[publication])
                {
                    // Skips visuals already highlighted so they are not moved again.
                    if (!visual.State.HasFlag(ChartplannerMapping.Visuals.VisualState.Highlighted))
                    {
                        ((QuadTreeNodeVisual)visual.Parent).Children.Remove(visual);
                        visual.State |= ChartplannerMapping.Visuals.VisualState.Highlighted;
                        _publicationLayer.HighlightedVisuals.AddMappingVisualChild(visual);
                    }
                }
            }
        }

        private bool HasHitListChanged(HashSet<Publication> prevHitList, HashSet<Publication> hitList)
        {
            return hitList.Any(p => !prevHitList.Contains(p)) || prevHitList.Any(p => !hitList.Contains(p));
        }

        private void PerformHitTest(
            QuadTreeNodeVisual visuals,
            Point point,
            HashSet<Publication> hitList)
        {
            // Quad-tree containers are tested in their own coordinates, so their Offset is removed
            // from the point. The overload below uses the point unchanged.
            PointHitTestParameters parameters = new PointHitTestParameters(point - visuals.Offset);

            VisualTreeHelper.HitTest(
                visuals,
                null,
                result => SelectedPublicationHitTestCallback(result, hitList),
                parameters);
        }

        private void PerformHitTest(ScalingVectorContainerVisual visuals, Point point, HashSet<Publication> hitList)
        {
            PointHitTestParameters parameters = new PointHitTestParameters(point);

            VisualTreeHelper.HitTest(
                visuals,
                null,
                result => SelectedPublicationHitTestCallback(result, hitList),
                parameters);
        }

        private HitTestResultBehavior SelectedPublicationHitTestCallback(HitTestResult result, HashSet<Publication> hitList)
        {
            // Every hit must be a PublicationVisual, or the cast throws.
            var visual = (PublicationVisual)result.VisualHit;
            Publication publication = visual.Coverage.Publication;

            // Each publication is handled once until the list is reset, even when several of its
            // visuals are hit. Only hits on Attention visuals go straight into hitList.
            if (!_publicationLayer.SelectedPublicationHitList.Contains(publication))
            {
                if (visual.State.HasFlag(ChartplannerMapping.Visuals.VisualState.Attention))
                {
                    hitList.Add(publication);
                }

                _publicationLayer.SelectedPublicationHitList.Add(publication);
            }

            return HitTestResultBehavior.Continue;
        }
    }
}
