/*
 * Updates the highlighted chart publications when a selection rectangle changes, working only on
 * the strips between the previous and current rectangle rather than the whole area. Publications
 * hit in strips that left the area are moved into a temporary quad tree and tested again against
 * the current rectangle. Those still inside stay highlighted; the rest go back to their selected,
 * excluded or coverage container. Strips that entered the area are tested against the normal,
 * excluded and selected containers as the target flags allow, and new hits move into the
 * highlighted container. The layer's hit list is then rebuilt from the old list and the changes,
 * and an event is raised only if it differs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Layers;
using Chartplanner.Model;
using ChartplannerMapping.Visuals;

namespace Chartplanner.Mapping.HitTesting.HitTestables
{
    internal class PublicationAreaHitTestable : IAreaHitTestable
    {
        private readonly Layers.PublicationLayer _publicationLayer;
        private readonly MappingEventManager _mappingEventManager;

        /// <summary>
        /// Scratch set filled by PublicationHitTestCallback. HitTestRect replaces it before each
        /// hit-test phase so each phase's results stay separate.
        /// </summary>
        private HashSet<Publication> _hitList = new HashSet<Publication>();

        public PublicationAreaHitTestable(Layers.PublicationLayer publicationLayer, MappingEventManager mappingEventManager)
        {
            _publicationLayer = publicationLayer;
            _mappingEventManager = mappingEventManager;
        }

        public void HitTestRect(HitTestTarget hitTestTarget, Rect rect, Rect lastRect)
        {
            HashSet<Publication> prevHitList = _publicationLayer.PublicationHitList;

            _hitList = new HashSet<Publication>();

            HitTestPartsNoLongerInArea(rect, lastRect);

            // Visuals of publications found in the leaving strips are moved here, so the second
            // test below sees only them. The new tree takes the bounds of the highlighted
            // container.
            var tempVisuals = new QuadTreeNodeVisual(_publicationLayer.HighlightedVisuals.Bounds, 64);

            foreach (var publication in _hitList)
            {
                foreach (var visual in _publicationLayer.CoverageVisualIndex[publication])
                {
                    RemoveFromNativeLayer(visual);
                    tempVisuals.AddMappingVisualChild(visual);
                }
            }

            HashSet<Publication> removedPublications = _hitList;

            _hitList = new HashSet<Publication>();

            Rect rectCopy = rect;

            // The visuals came from HighlightedVisuals, so the rectangle is shifted by that
            // container's offset. The copy leaves rect unshifted for the entering-strip tests
            // later.
            rectCopy.Offset(-_publicationLayer.HighlightedVisuals.Offset);

            VisualTreeHelper.HitTest(tempVisuals, null, PublicationHitTestCallback,
                new GeometryHitTestParameters(new RectangleGeometry(rectCopy)));

            // Example: the right edge shrinks from 100 to 60. A publication spanning x 50 to 80 is
            // found in the strip 60 to 100 and again here, so it stays highlighted. One spanning
            // 70 to 90 is found only in the strip, so it stays in removedPublications.
            foreach (var publication in _hitList)
            {
                removedPublications.Remove(publication);

                foreach (var visual in _publicationLayer.CoverageVisualIndex[publication])
                {
                    RemoveFromNativeLayer(visual);
                    _publicationLayer.HighlightedVisuals.AddMappingVisualChild(visual);
                }
            }

            _hitList = new HashSet<Publication>();

            // Fresh set, so from here _hitList holds only publications found in the entering
            // strips.
            HitTestPartsPreviouslyNotInArea(hitTestTarget, rect, lastRect);

            MoveToNativeLayers(removedPublications);

            foreach (var publication in _hitList)
            {
                foreach (var visual in _publicationLayer.CoverageVisualIndex[publication])
                {
                    // Visuals already highlighted are left in place, so no visual is moved twice.
                    if (!visual.State.HasFlag(ChartplannerMapping.Visuals.VisualState.Highlighted))
                    {
                        ((ChartplannerMapping.Visuals.QuadTreeNodeVisual)visual.Parent).Children.Remove(visual);
                        visual.State |= ChartplannerMapping.Visuals.VisualState.Highlighted;
                        _publicationLayer.HighlightedVisuals.AddMappingVisualChild(visual);
                    }
                }
            }

            // Called once, after all visuals have been moved between containers.
            _publicationLayer.UpdateContainerVisuals();

            // The result is the previous set minus the removed ones, plus the new hits. Because
            // prevHitList is changed first, the check below compares against a copy taken before
            // that change.
            var originalHitList = new HashSet<Publication>(prevHitList);
            prevHitList.ExceptWith(removedPublications);
            _hitList.UnionWith(prevHitList);

            _publicationLayer.SetPublicationHitList(_hitList);

            if (HasHitListChanged(originalHitList))
            {
                _mappingEventManager.InvokePublicationsHighlightedChanged();
            }
        }

        private bool HasHitListChanged(HashSet<Publication> previousHitList)
        {
            // Checks both directions, so sets of the same size with different members count as
            // changed, e.g. {A, B} against {A, C}.
            return _hitList.Any(p => !previousHitList.Contains(p)) || previousHitList.Any(p => !_hitList.Contains(p));
        }

        private void MoveToNativeLayers(HashSet<Publication> publications)
        {
            // Clears Highlighted and Attention. The target container is chosen in this order:
            // selected first, then excluded if the publication has a permit, else the container
            // for its coverage's layer.
            foreach (var publication in publications)
            {
                foreach (var visual in _publicationLayer.CoverageVisualIndex[publication])
                {
                    ((ChartplannerMapping.Visuals.QuadTreeNodeVisual)visual.Parent).Children.Remove(visual);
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

        /// <summary>
        /// The visual must currently have a QuadTreeNodeVisual parent; for any other parent the
        /// cast throws.
        /// </summary>
        private static void RemoveFromNativeLayer(PublicationVisual visual)
        {
            ((ChartplannerMapping.Visuals.QuadTreeNodeVisual)visual.Parent).Children.Remove(visual);
        }

        private void PerformHitTest(ChartplannerMapping.Visuals.QuadTreeNodeVisual visuals, Rect rect)
        {
            // rect is a copy, so shifting it into the container's coordinates leaves the caller's
            // strip unchanged.
            rect.Offset(-visuals.Offset);

            VisualTreeHelper.HitTest(visuals, null, PublicationHitTestCallback,
                new GeometryHitTestParameters(new RectangleGeometry(rect)));
        }

        private HitTestResultBehavior PublicationHitTestCallback(HitTestResult result)
        {
            // Every visual hit in the tested containers must be a PublicationVisual, or the cast
            // throws. Continue collects every publication under the area, once each.
            Publication publication = ((PublicationVisual)result.VisualHit).Coverage.Publication;

            if (!_hitList.Contains(publication))
            {
                _hitList.Add(publication);
            }

            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// One strip of the previous rectangle per edge that moved inward; y grows downward, so
        /// Bottom is the larger edge. Example: last (0,0,100,100) and current (0,20,100,80): Top
        /// moved in, giving strip (0,0,100,20). Strips can overlap at corners, and the hash set
        /// drops repeated publications.
        /// </summary>
        private void HitTestPartsNoLongerInArea(Rect rect, Rect lastRect)
        {
            if (rect.Bottom < lastRect.Bottom)
            {
                var newCutOut = new Rect(lastRect.Left, rect.Bottom, lastRect.Width, lastRect.Bottom - rect.Bottom);
                PerformHitTest(_publicationLayer.HighlightedVisuals, newCutOut);
            }

            if (rect.Left > lastRect.Left)
            {
                var newCutOut = new Rect(lastRect.Left, lastRect.Top, rect.Left - lastRect.Left, lastRect.Height);
                PerformHitTest(_publicationLayer.HighlightedVisuals, newCutOut);
            }

            if (rect.Right < lastRect.Right)
            {
                var newCutOut = new Rect(rect.Right, lastRect.Top, lastRect.Right - rect.Right, lastRect.Height);
                PerformHitTest(_publicationLayer.HighlightedVisuals, newCutOut);
            }

            if (rect.Top > lastRect.Top)
            {
                var newCutOut = new Rect(lastRect.Left, lastRect.Top, lastRect.Width, rect.Top - lastRect.Top);
                PerformHitTest(_publicationLayer.HighlightedVisuals, newCutOut);
            }
        }

        /// <summary>
        /// Mirror of the method above: one strip of the current rectangle per edge that moved
        /// outward. Example: last (0,0,60,100) and current (0,0,100,100): Right grew, giving strip
        /// (60,0,40,100).
        /// </summary>
        private void HitTestPartsPreviouslyNotInArea(HitTestTarget hitTestTarget, Rect rect, Rect lastRect)
        {
            if (rect.Bottom > lastRect.Bottom)
            {
                var newCutOut = new Rect(rect.Left, lastRect.Bottom, rect.Width, rect.Bottom - lastRect.Bottom);
                HitTestNewArea(hitTestTarget, newCutOut);
            }

            if (rect.Left < lastRect.Left)
            {
                var newCutOut = new Rect(rect.Left, rect.Top, lastRect.Left - rect.Left, rect.Height);
                HitTestNewArea(hitTestTarget, newCutOut);
            }

            if (rect.Right > lastRect.Right)
            {
                var newCutOut = new Rect(lastRect.Right, rect.Top, rect.Right - lastRect.Right, rect.Height);
                HitTestNewArea(hitTestTarget, newCutOut);
            }

            if (rect.Top < lastRect.Top)
            {
                var newCutOut = new Rect(rect.Left, rect.Top, rect.Width, lastRect.Top - rect.Top);
                HitTestNewArea(hitTestTarget, newCutOut);
            }
        }

        private void HitTestNewArea(HitTestTarget hitTestTarget, Rect rect)
        {
            // rect is a copy, and its Offset calls add up. The Excluded shift is made on a separate
            // copy, so the Selected test below is shifted by its own offset only.
            if (hitTestTarget.HasFlag(HitTestTarget.Normal))
            {
                // The publication container is tested with the strip unshifted, unlike the
                // quad-tree containers below, which need their offset removed.
                VisualTreeHelper.HitTest(_publicationLayer.PublicationContainerVisual, null,
                    PublicationHitTestCallback, new GeometryHitTestParameters(new RectangleGeometry(rect)));
                Rect excludedRect = rect;
                excludedRect.Offset(-_publicationLayer.ExcludedVisuals.Offset);
                VisualTreeHelper.HitTest(_publicationLayer.ExcludedVisuals, null, 
                    PublicationHitTestCallback, new GeometryHitTestParameters(new RectangleGeometry(excludedRect)));
            }

            if (hitTestTarget.HasFlag(HitTestTarget.Selected))
            {
                rect.Offset(-_publicationLayer.SelectedVisuals.Offset);
                VisualTreeHelper.HitTest(_publicationLayer.SelectedVisuals, null, PublicationHitTestCallback,
                    new GeometryHitTestParameters(new RectangleGeometry(rect)));
            }
        }
    }
}
