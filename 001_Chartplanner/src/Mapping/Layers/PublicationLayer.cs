/*
 * Keeps one drawing per publication coverage on the map and moves each drawing between per-layer
 * quadtree containers and the excluded, selected, highlighted and attention containers as the
 * publication's selection, permit and highlight state change. Load runs when the main model
 * arrives. It builds the per-layer quadtrees and the publication-to-visuals index that every later
 * handler looks up. Working-set and property-change notifications then recompute visual flags and
 * reparent visuals, while layer and type toggles insert or remove whole layer quadtrees at
 * positions computed from the type and layer order. Event-manager commands turn the current hit
 * list into selections, unselections, attention zooms and route-leg publication lists.
 */
using ChartplannerMapping.Visuals;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Mapping.Functions.HitTests;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.HitTesting.HitTestables;
using Chartplanner.Mapping.Visuals.ContainerVisuals;
using Chartplanner.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping.Debugging;
using VisualState = ChartplannerMapping.Visuals.VisualState;
using PublicationLayerModel = Chartplanner.Model.PublicationLayer;

namespace Chartplanner.Mapping.Layers
{
    internal class PublicationLayer : ILayer
    {
        /// <summary>
        /// Shared bounds for every quadtree this layer creates: a 1 by 1 rectangle at the origin,
        /// since both sides are 2 to the power 0.
        /// </summary>
        private static readonly Rect _bounds = new Rect(new Size(Math.Pow(2, 0), Math.Pow(2, 0)));

        /// <summary>
        /// Root visual handed to the map; its children are the per-layer container followed by the
        /// four state containers.
        /// </summary>
        private readonly ScalingVectorContainerVisual _mappingContainerVisual;
        private readonly MapView _mapView;
        private readonly RouteLayer _routeLayer;
        private readonly MappingEventManager _mappingEventManager;
        private readonly IPointHitTestable _pointHitTestable;
        private readonly IAreaHitTestable _areaHitTestable;
        private readonly IRouteHitTestable _routeHitTestable;

        /// <summary>
        /// One visual per coverage of each publication, in coverage order. It is null until Load
        /// runs, and every handler that looks up a publication here needs that publication to have
        /// been loaded.
        /// </summary>
        public Dictionary<Publication, PublicationVisual[]> CoverageVisualIndex { get; private set; }
        
        public ScalingVectorContainerVisual PublicationContainerVisual { get; }

        public IMainModel MainModel { get; private set; }

        /// <summary>
        /// Holds whatever set was last passed to SetPublicationHitList; the select, unselect and
        /// route-select commands act on this set.
        /// </summary>
        public HashSet<Publication> PublicationHitList { get; private set; } = new HashSet<Publication>();

        /// <summary>
        /// Replaced by a new list on every SetPublicationHitList call rather than cleared, so a
        /// reference to the old list keeps its old entries.
        /// </summary>
        public List<PublicationInfo> HighlightedPublications { get; private set; } = new List<PublicationInfo>();

        public List<Publication> SelectedPublicationHitList { get; } = new List<Publication>();

        public QuadTreeNodeVisual ExcludedVisuals { get; } = new QuadTreeNodeVisual(_bounds, 64);

        public QuadTreeNodeVisual SelectedVisuals { get; } = new QuadTreeNodeVisual(_bounds, 64);

        public QuadTreeNodeVisual HighlightedVisuals { get; } = new QuadTreeNodeVisual(_bounds, 64);

        public QuadTreeNodeVisual AttentionVisuals { get; } = new QuadTreeNodeVisual(_bounds, 64);

        /// <summary>
        /// One quadtree per publication layer model, filled in Load; a quadtree is a child of
        /// PublicationContainerVisual only while the toggle handlers below have it shown.
        /// </summary>
        public Dictionary<PublicationLayerModel, QuadTreeNodeVisual> CoverageVisuals { get; } = new Dictionary<PublicationLayerModel, QuadTreeNodeVisual>();

        public PublicationLayer(MapView mapView, RouteLayer routeLayer, MappingEventManager mappingEventManager, SuspensionManager suspensionManager, LayerContainer layerContainer)
        {
            _routeLayer = routeLayer;
            _mappingEventManager = mappingEventManager;
            _mapView = mapView;

            _mappingContainerVisual = new ScalingVectorContainerVisual(_mapView, suspensionManager);
            PublicationContainerVisual = new ScalingVectorContainerVisual(_mapView, suspensionManager);

            // Child order sets drawing order: later children draw above earlier ones, so attention
            // visuals cover highlighted, selected and excluded visuals and the plain coverage, in
            // that order.
            _mappingContainerVisual.Children.Add(PublicationContainerVisual);
            _mappingContainerVisual.Children.Add(ExcludedVisuals);
            _mappingContainerVisual.Children.Add(SelectedVisuals);
            _mappingContainerVisual.Children.Add(HighlightedVisuals);
            _mappingContainerVisual.Children.Add(AttentionVisuals);

            _mappingEventManager.RouteHitTest += OnRouteHitTest;
            _mappingEventManager.MainModelChanged += OnMainModelChanged;
            _mappingEventManager.SelectPublicationsFromRoute += OnSelectPublicationsFromRoute;
            _mappingEventManager.SelectPublications += OnSelectPublications;
            _mappingEventManager.UnselectPublications += OnUnselectPublications;
            _mappingEventManager.RemoveHighlight += OnRemoveHighlight;
            _mappingEventManager.ResetAttention += OnResetAttention;
            _mappingEventManager.SetAttention += OnSetAttention;

            // Each hit testable is built with a reference to this layer; the Try methods below
            // hand out these same instances.
            _pointHitTestable = new PublicationPointHitTestable(this, _mappingEventManager, layerContainer);
            _areaHitTestable = new PublicationAreaHitTestable(this, _mappingEventManager);
            _routeHitTestable = new PublicationRouteHitTestable(this, _mappingEventManager, layerContainer);
        }

        public ContainerVisual GetMappingContainerVisual() => _mappingContainerVisual;

        /// <summary>
        /// Point, area and route hit testing are always offered by this layer, so these three
        /// report true.
        /// </summary>
        public bool TryGetPointHitTestable(out IPointHitTestable pointHitTestable)
        {
            pointHitTestable = _pointHitTestable;
            return true;
        }

        public bool TryGetAreaHitTestable(out IAreaHitTestable areaHitTestable)
        {
            areaHitTestable = _areaHitTestable;
            return true;
        }

        public bool TryGetRouteHitTestable(out IRouteHitTestable routeHitTestable)
        {
            routeHitTestable = _routeHitTestable;
            return true;
        }

        /// <summary>
        /// Top-visual hit testing is not offered, so callers get null and false.
        /// </summary>
        public bool TryGetTopVisualHitTestable(out ITopVisualHitTestable topVisualHitTest)
        {
            topVisualHitTest = null;
            return false;
        }

        public void UpdateContainerVisuals() => _mappingContainerVisual.UpdateContainerVisuals();

        /// <summary>
        /// Replacing the set also rebuilds HighlightedPublications from it, so the two stay in
        /// step.
        /// </summary>
        public void SetPublicationHitList(HashSet<Publication> hitList)
        {
            PublicationHitList = hitList;
            SetHightlightedPublications();
        }

        public void ResetSelectedPublicationHitList() => SelectedPublicationHitList.Clear();

        private void OnMainModelChanged(object sender, MainModelEventArgs args)
        {
            MainModel = args.MainModel;
            // The working-set subscription is made before Load, and Load must finish before any
            // working-set change arrives, because those handlers index CoverageVisualIndex.
            MainModel.WorkingSet.CollectionChanged += OnWorkingSetCollectionChanged;

            Load();
        }

        private void SetHightlightedPublications()
        {
            const int maxHitsListedByName = 2;

            // At most one hit is named unless there are exactly two, in which case both are named.
            // For example, 0 hits names 0, 1 names 1, 2 names 2, and 5 names 1.
            var numberToDraw = Math.Min(1, PublicationHitList.Count);
            if (PublicationHitList.Count == maxHitsListedByName)
                numberToDraw = maxHitsListedByName;

            // Hits without a name are skipped here, and the loop below runs over this filtered
            // list only.
            var pubToDraw = PublicationHitList.Where(p => p.Name != null).Take(numberToDraw).ToList();

            HighlightedPublications = new List<PublicationInfo>();
            for (var i = 0; i < pubToDraw.Count; i++)
            {
                var publication = pubToDraw[i].Name;
                var edition = pubToDraw[i].Edition;
                // The permit is optional; without one the expiry text is null.
                var expiredDate = pubToDraw[i].Permit?.ExpireDate.ToString("yyyy-MM-dd");
                HighlightedPublications.Add(new PublicationInfo(publication,edition, expiredDate));
            }

            // The tail entry counts the hits not named: 5 hits gives 1 named entry plus "and 4
            // more" (5 - 2 + 1). It uses the full hit count, so hits dropped by the name filter
            // are still counted here.
            if (PublicationHitList.Count > maxHitsListedByName)
            {
                var number = PublicationHitList.Count - maxHitsListedByName +1; 
                var publicationInfo = new PublicationInfo($"and {number} more", null, null);
                HighlightedPublications.Add(publicationInfo);
            }
        }

        /// <summary>
        /// Builds one quadtree per layer of every publication type and subscribes to type and layer
        /// changes. It then creates a visual per coverage and adds it to its layer's quadtree. Each
        /// coverage's layer must be among the loaded layers, or the CoverageVisuals lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private void Load()
        {
            var publicationTypes = new DataManagerFactory().DataManager.GetPublicationTypes();
            foreach (var type in publicationTypes)
            {
                type.PropertyChanged += OnPublicationTypePropertyChanged;
                foreach (var layer in type.Layers)
                {
                    // The layer named "disp" gets int.MaxValue as the second argument, while every
                    // other layer gets 64. Dictionary.Add throws ArgumentException if the same
                    // layer is added twice, as happens on a second Load with the same layers.
                    CoverageVisuals.Add(layer,
                        new QuadTreeNodeVisual(_bounds, layer.Name == "disp" ? int.MaxValue : 64));
                    layer.PropertyChanged += OnPublicationLayerModelPropertyChanged;
                }
            }

            var publications = new DataManagerFactory().DataManager.GetPublications();
            // Capacity comes from the publication count. Every publication gets an entry, and one
            // with no coverages gets an empty array.
            CoverageVisualIndex = new Dictionary<Publication, PublicationVisual[]>(publications.Count);
            foreach (var publication in publications)
            {
                var visuals = new List<PublicationVisual>();
                foreach (var coverage in publication.Coverages)
                {
                    var publicationVisual = new PublicationVisual(coverage);
                    visuals.Add(publicationVisual);

                    CoverageVisuals[coverage.Layer].AddMappingVisualChild(publicationVisual);
                }

                CoverageVisualIndex.Add(publication, visuals.ToArray());
            }
        }

        /// <summary>
        /// Add and Replace refresh the new items' visuals and subscribe to their property changes.
        /// Remove and Replace unsubscribe and reset the old items. Move and Reset throw
        /// NotSupportedException, so the working set may only change by add, remove or replace.
        /// </summary>
        private void OnWorkingSetCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Publication publication in e.NewItems)
                {
                    // Each new item must already be a key of CoverageVisualIndex, or this throws
                    // KeyNotFoundException.
                    foreach (var visual in CoverageVisualIndex[publication])
                    {
                        UpdateVisualState(publication, visual);
                    }

                    publication.PropertyChanged += OnPublicationPropertyChanged;
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Publication publication in e.OldItems)
                {
                    publication.PropertyChanged -= OnPublicationPropertyChanged;
                    ResetPublicationState(publication);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Move || e.Action == NotifyCollectionChangedAction.Reset)
            {
                throw new NotSupportedException();
            }

            // Runs once after all items are handled, not once per item.
            _mappingContainerVisual.UpdateContainerVisuals();
        }

        /// <summary>
        /// Runs when a publication leaves the working set. Every visual drops all flags except
        /// Highlighted. A highlighted visual stays in its current container only when its type is
        /// enabled and at least one of its coverages' layers is enabled; otherwise it goes back to
        /// its layer quadtree. For example, with the type disabled, every visual returns to its
        /// layer quadtree whatever its flags.
        /// </summary>
        private void ResetPublicationState(Publication publication)
        {
            bool hasPublIconLayerEnabled = publication.Type.IsEnabled;
            bool hasDispLayerEnabled = false;
            foreach (var visual in CoverageVisualIndex[publication])
            {
                if (visual.Coverage.Layer.IsEnabled)
                {
                    hasDispLayerEnabled = true;
                    break;
                }
            }

            foreach (var visual in CoverageVisualIndex[publication])
            {
                visual.State = visual.State.HasFlag(VisualState.Highlighted) ? VisualState.Highlighted : VisualState.None;
                if (!visual.State.HasFlag(VisualState.Highlighted) || !hasDispLayerEnabled || !hasPublIconLayerEnabled)
                {
                    RemoveChildren(visual);

                    CoverageVisuals[visual.Coverage.Layer].AddMappingVisualChild(visual);
                }
            }
        }

        /// <summary>
        /// Computes flags for a publication added to the working set: Selected if it is selected,
        /// Excluded if it is unselected with a permit, plus any Highlighted already on the visual.
        /// For type name "disp" the computed state is not written, so the visual keeps its earlier
        /// flags and the checks below read those. A non-highlighted visual moves to SelectedVisuals
        /// when Selected and to ExcludedVisuals otherwise, including an unselected one without a
        /// permit.
        /// </summary>
        private void UpdateVisualState(Publication publication, PublicationVisual visual)
        {
            VisualState state = publication.IsSelected ? VisualState.Selected : VisualState.None;

            if (!publication.IsSelected && publication.Permit != null)
            {
                state |= VisualState.Excluded;
            }

            if (visual.State.HasFlag(VisualState.Highlighted))
            {
                state |= VisualState.Highlighted;
            }

            if (publication.TypeName != "disp")
            {
                visual.State = state;
            }

            if (!visual.State.HasFlag(VisualState.Highlighted))
            {
                RemoveChildren(visual);

                if (visual.State.HasFlag(VisualState.Selected))
                {
                    SelectedVisuals.AddMappingVisualChild(visual);
                }
                else
                {
                    ExcludedVisuals.AddMappingVisualChild(visual);
                }
            }
            else
            {
                // A highlighted visual stays where it is unless the publication is selected and
                // the visual carries Attention, in which case it moves to SelectedVisuals.
                if (publication.IsSelected && visual.State.HasFlag(VisualState.Attention))
                {
                    if (publication.TypeName != "disp")
                    {
                        visual.State |= VisualState.Selected;
                    }
                    RemoveChildren(visual);
                    SelectedVisuals.AddMappingVisualChild(visual);
                }
            }
        }

        /// <summary>
        /// Detaches a visual from its parent before it is added elsewhere. The parent must be a
        /// QuadTreeNodeVisual, or the cast throws InvalidCastException, and a visual with no parent
        /// throws NullReferenceException.
        /// </summary>
        private static void RemoveChildren(PublicationVisual visual) => ((QuadTreeNodeVisual)visual.Parent).Children.Remove(visual);

        /// <summary>
        /// Recomputes flags only for IsSelected and Permit changes, but refreshes the container
        /// visuals on every property change. Highlighted visuals keep their container; the others
        /// follow the same Selected-or-Excluded placement as UpdateVisualState. For example, a
        /// permit holder that becomes unselected gets Excluded and moves to ExcludedVisuals.
        /// </summary>
        private void OnPublicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Publication.IsSelected) || e.PropertyName == nameof(Publication.Permit))
            {
                var publication = sender as Publication;
                foreach (var visual in CoverageVisualIndex[publication])
                {
                    // Starting from Highlighted alone drops Attention and the earlier Selected and
                    // Excluded flags before they are recomputed.
                    VisualState state = visual.State.HasFlag(VisualState.Highlighted) ? VisualState.Highlighted : VisualState.None;

                    if (!publication.IsSelected && publication.Permit != null)
                    {
                        state |= VisualState.Excluded;
                    }

                    if (publication.IsSelected)
                    {
                        state |= VisualState.Selected;
                    }

                    if (publication.TypeName != "disp")
                    {
                        visual.State = state;
                    }

                    if (!visual.State.HasFlag(VisualState.Highlighted))
                    {
                        RemoveChildren(visual);

                        if (visual.State.HasFlag(VisualState.Selected))
                        {
                            SelectedVisuals.AddMappingVisualChild(visual);
                        }
                        else
                        {
                            ExcludedVisuals.AddMappingVisualChild(visual);
                        }
                    }
                }
            }

            _mappingContainerVisual.UpdateContainerVisuals();
        }

        /// <summary>
        /// Handles only IsEnabled, and only on a type with at least one layer. The type's block of
        /// layer quadtrees starts at its first layer's index, since GetVisualIndex counts only
        /// shown layers before that layer. Enabling inserts the type's shown layers there.
        /// Disabling removes as many entries as the type has shown layers, which needs that block
        /// to be present and contiguous. Route hit testing is then rerun so leg publication lists
        /// follow the change.
        /// </summary>
        private void OnPublicationTypePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            using (new UserActionScope())
            {
                var publicationType = (PublicationType) sender;
                var children = PublicationContainerVisual.Children;

                if (publicationType.Layers == null || publicationType.Layers.Count == 0)
                {
                    return;
                }
                
                var startIndex = GetVisualIndex(publicationType.Layers[0]);
                if (e.PropertyName == nameof(PublicationType.IsEnabled))
                {
                    if (publicationType.IsEnabled)
                    {
                        AddActiveLayerVisualsOfType(publicationType, children, startIndex);
                    }
                    else
                    {
                        RemoveActiveLayerVisualsOfType(publicationType, startIndex);
                    }

                    _mappingEventManager.InvokeRouteHitTest();
                    _mappingContainerVisual.UpdateContainerVisuals();
                }
            }
        }

        /// <summary>
        /// Shown layers are inserted one after another from startIndex in the type's layer order.
        /// For example, startIndex 3 with layers a (enabled), b (off) and c (preview) inserts a at
        /// 3 and c at 4.
        /// </summary>
        private void AddActiveLayerVisualsOfType(PublicationType publicationType, VisualCollection children, int startIndex)
        {
            // Enabled or preview-enabled layers are inserted one after another from startIndex,
            // keeping the same order as in type.Layers.
            int numberOfChildren = startIndex;
            foreach (var publicationLayer in publicationType.Layers)
            {
                if (publicationLayer.IsEnabled || publicationLayer.IsPreviewEnabled)
                {
                    children.Insert(numberOfChildren, CoverageVisuals[publicationLayer]);
                    numberOfChildren++;
                }
            }
        }

        /// <summary>
        /// Only the count of shown layers is used; the entries removed are whatever occupy the
        /// positions from startIndex onward.
        /// </summary>
        private void RemoveActiveLayerVisualsOfType(PublicationType publicationType, int startIndex)
        {
            var numberOfChildren = 0;
            foreach (var publicationLayer in publicationType.Layers)
            {
                if (publicationLayer.IsEnabled || publicationLayer.IsPreviewEnabled)
                {
                    numberOfChildren++;
                }
            }

            if (numberOfChildren > 0)
            {
                PublicationContainerVisual.Children.RemoveRange(startIndex, numberOfChildren);
            }
        }

        /// <summary>
        /// Responds to IsEnabled and IsPreviewEnabled. A layer is shown only when its type is
        /// enabled and the layer is enabled or preview-enabled. The checks against children[index]
        /// keep repeated calls harmless: a quadtree already in its slot is not inserted again, and
        /// a removal happens only when the slot holds this layer's quadtree. The index is computed
        /// on every property change, even ones ignored here.
        /// </summary>
        private void OnPublicationLayerModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            using (new UserActionScope())
            {
                var layer = sender as PublicationLayerModel;

                var index = GetVisualIndex(layer);

                if (e.PropertyName == nameof(PublicationLayerModel.IsEnabled) || e.PropertyName == nameof(PublicationLayerModel.IsPreviewEnabled))
                {
                    var children = PublicationContainerVisual.Children;

                    var visual = CoverageVisuals[layer];
                    if (layer.Type.IsEnabled && (layer.IsEnabled || layer.IsPreviewEnabled))
                    {
                        if (children.Count <= index || children[index] != visual)
                            children.Insert(index, visual);
                    }
                    else
                    {
                        if (children.Count > index && children[index] == visual)
                            children.RemoveAt(index);
                    }

                    _mappingEventManager.InvokeRouteHitTest();
                    _mappingContainerVisual.UpdateContainerVisuals();
                }
            }
        }

        /// <summary>
        /// Counts the shown layers (type enabled, layer enabled or preview-enabled) that come
        /// before the given layer across all types in data-manager order; that count is the layer's
        /// slot in PublicationContainerVisual. For example, with type A enabled holding a1 on and
        /// a2 off, followed by type B with b1, b1 gets index 1. The given layer itself is never
        /// counted, and a layer not found yields the count of all shown layers.
        /// </summary>
        private int GetVisualIndex(PublicationLayerModel layer)
        {
            int index = 0;
            var publicationTypes = new DataManagerFactory().DataManager.GetPublicationTypes();

            foreach (var type in publicationTypes)
            {
                foreach (var publicationLayer in type.Layers)
                {
                    if (publicationLayer == layer)
                    {
                        return index;
                    }

                    if (type.IsEnabled)
                    {
                        if (publicationLayer.IsEnabled || publicationLayer.IsPreviewEnabled) index++;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Does nothing for an empty hit list. Hits outside the working set are added as a
        /// selection, unselected hits inside it are toggled, and hits already selected are left
        /// alone. Highlight and attention are cleared before the model is changed.
        /// </summary>
        private void OnSelectPublicationsFromRoute(object sender, EventArgs args)
        {
            if (PublicationHitList.Count == 0)
                return;

            var notInWorkingSetPublications = new List<Publication>();
            var otherPublications = new List<Publication>();
            foreach (var hitPublication in PublicationHitList)
            {
                if (!MainModel.WorkingSetContains(hitPublication))
                    notInWorkingSetPublications.Add(hitPublication);
                else if (!hitPublication.IsSelected)
                    otherPublications.Add(hitPublication);
            }

            ResetStatus(Functions.VisualState.Highlighted);
            ResetStatus(Functions.VisualState.Attention);

            if (notInWorkingSetPublications.Count > 0)
                MainModel.AddSelection(notInWorkingSetPublications);

            if (otherPublications.Count > 0)
                MainModel.ToggleIsSelected(otherPublications);
        }

        /// <summary>
        /// Maps the requested state to its container. Transparant and Normal throw
        /// NotImplementedException, and any other value leaves the container null for the overload
        /// below.
        /// </summary>
        private void ResetStatus(Functions.VisualState visualState)
        {
            QuadTreeNodeVisual container = null;
            switch (visualState)
            {
                case Functions.VisualState.Transparant:
                    throw new NotImplementedException();
                case Functions.VisualState.Highlighted:
                    container = HighlightedVisuals;
                    break;
                case Functions.VisualState.Selected:
                    container = SelectedVisuals;
                    break;
                case Functions.VisualState.Attention:
                    container = AttentionVisuals;
                    break;
                case Functions.VisualState.Normal:
                    throw new NotImplementedException();
            }

            ResetStatus(container, visualState);
        }

        /// <summary>
        /// Collects the direct PublicationVisual children first and recurses into nested quadtree
        /// nodes, because Children cannot change while it is enumerated. Each collected visual
        /// loses the requested flag and is re-placed by priority: a permit sends it to
        /// ExcludedVisuals; otherwise it goes to the Highlighted, Selected or Attention container
        /// in that order, or back to its layer quadtree. For example, resetting Attention on a
        /// visual flagged Selected and Attention whose publication has no permit moves it to
        /// SelectedVisuals.
        /// </summary>
        private void ResetStatus(QuadTreeNodeVisual container, Functions.VisualState visualState)
        {
            List<PublicationVisual> visualsToBeReset = new List<PublicationVisual>(container.Children.Count);
            foreach (var visual in container.Children)
            {
                if (visual is QuadTreeNodeVisual quadTreeNodeVisual)
                    ResetStatus(quadTreeNodeVisual, visualState);
                else if (visual is PublicationVisual publicationVisual)
                    visualsToBeReset.Add(publicationVisual);
            }

            foreach (var visual in visualsToBeReset)
            {
                // Removal is from the node that actually holds the visual, including nested nodes
                // reached by recursion.
                container.Children.Remove(visual);

                switch (visualState)
                {
                    case Functions.VisualState.Transparant:
                        throw new NotImplementedException();
                    case Functions.VisualState.Highlighted:
                        visual.State &= ~VisualState.Highlighted;
                        break;
                    case Functions.VisualState.Attention:
                        visual.State &= ~VisualState.Attention;
                        break;
                    case Functions.VisualState.Selected:
                        visual.State &= ~VisualState.Selected;
                        break;
                    case Functions.VisualState.Normal:
                        throw new NotImplementedException();
                }

                if (visual.Coverage.Publication.Permit != null)
                {
                    ExcludedVisuals.AddMappingVisualChild(visual);
                }
                else if (visual.State.HasFlag(VisualState.Highlighted))
                {
                    HighlightedVisuals.AddMappingVisualChild(visual);
                }
                else if (visual.State.HasFlag(VisualState.Selected))
                {
                    SelectedVisuals.AddMappingVisualChild(visual);
                }
                else if (visual.State.HasFlag(VisualState.Attention))
                {
                    AttentionVisuals.AddMappingVisualChild(visual);
                }
                else
                {
                    CoverageVisuals[visual.Coverage.Layer].AddMappingVisualChild(visual);
                }
            }
        }

        /// <summary>
        /// Hits outside the working set are added as a selection; hits in the working set are
        /// toggled only when they have a permit and are unselected. Returns early when neither list
        /// has entries. After the model calls, Attention is cleared from the flags of the newly
        /// added publications' visuals without moving them between containers.
        /// </summary>
        [ShouldBeCalledOncePerUserAction]
        private void OnSelectPublications(object sender, EventArgs args)
        {
            PerformanceDebugging.TrackMethodCalls();

            var publicationsToBeSelected = new List<Publication>();
            var publicationsToBeToggled = new List<Publication>();

            var visualsToBeReset = new List<DrawingVisual>();
            foreach (var publication in PublicationHitList)
            {
                if (!MainModel.WorkingSetContains(publication))
                {
                    publicationsToBeSelected.Add(publication);
                    visualsToBeReset.AddRange(CoverageVisualIndex[publication]);
                }
                else
                {
                    if (publication.Permit != null && !publication.IsSelected)
                    {
                        publicationsToBeToggled.Add(publication);
                    }
                }
            }

            if (publicationsToBeSelected.Count == 0 && publicationsToBeToggled.Count == 0)
                return;

            if (publicationsToBeToggled.Count > 0)
            {
                MainModel.ToggleIsSelected(publicationsToBeToggled);
            }

            if (publicationsToBeSelected.Count > 0)
            {
                MainModel.AddSelection(publicationsToBeSelected);
            }

            foreach (Publication publication in publicationsToBeSelected)
            {
                foreach (var visual in CoverageVisualIndex[publication])
                {
                    visual.State &= ~VisualState.Attention;
                }
            }
        }

        /// <summary>
        /// Only hits in the working set are considered. Those with a permit are toggled when
        /// selected and left alone when unselected; those without a permit are removed from the
        /// working set. Highlight and attention are reset before either model call.
        /// </summary>
        private void OnUnselectPublications(object sender, EventArgs args)
        {
            var publicationsInWorkingSet = new List<Publication>();
            foreach (Publication publication in PublicationHitList)
            {
                if (MainModel.WorkingSetContains(publication))
                    publicationsInWorkingSet.Add(publication);
            }

            var publicationsToToggle = new List<Publication>();
            var publicationsToRemove = new List<Publication>();
            foreach (Publication publication in publicationsInWorkingSet) 
            {
                if (publication.Permit != null)
                {
                    if (publication.IsSelected)
                        publicationsToToggle.Add(publication);
                }
                else
                {
                    publicationsToRemove.Add(publication);
                }
            }
            ResetStatus(Functions.VisualState.Highlighted);
            ResetStatus(Functions.VisualState.Attention);
            if (publicationsToToggle.Count > 0)
                MainModel.ToggleIsSelected(publicationsToToggle);

            if (publicationsToRemove.Count > 0)
                MainModel.RemovePublications(publicationsToRemove);
        }

        private void OnRemoveHighlight(object sender, EventArgs args) => ResetStatus(Functions.VisualState.Highlighted);

        private void OnResetAttention(object sender, EventArgs args) => ResetStatus(Functions.VisualState.Attention);

        private void OnSetAttention(object sender, PublicationEventArgs args) => SetAttention(args.Publication);

        /// <summary>
        /// Moves each coverage visual not yet flagged Attention into AttentionVisuals at opacity
        /// 0.48, then frames the map on the union of all coverage geometry bounds. The publication
        /// must be a key of CoverageVisualIndex.
        /// </summary>
        private void SetAttention(Publication publication)
        {
            Rect bounds = Rect.Empty;

            foreach (var visual in CoverageVisualIndex[publication])
            {
                if (!visual.State.HasFlag(VisualState.Attention))
                {
                    RemoveChildren(visual);

                    visual.State |= VisualState.Attention;
                    visual.Opacity = 0.48;

                    AttentionVisuals.AddMappingVisualChild(visual);
                }
            }

            foreach (var coverage in publication.Coverages)
            {
                foreach (var geometry in coverage.Geometries)
                {
                    // Rect is a struct, so Union updates this local; starting from Rect.Empty, the
                    // first union yields that geometry's bounds.
                    bounds.Union(geometry.Bounds);
                }
            }

            // The bounds stay Empty when the publication has no geometries, and the map is then
            // not moved.
            if (bounds != Rect.Empty)
            {
                SetPositionAndZoomLevel(bounds);
            }
        }

        private void SetPositionAndZoomLevel(Rect bounds)
        {
            PerformanceDebugging.TrackMethodCalls();

            _mapView.SetMapPositionAndZoomLevel(bounds);
        }

        private void OnRouteHitTest(object sender, EventArgs args) => RouteAnalysis(_routeLayer.LegVisuals);

        /// <summary>
        /// Rebuilds each leg's publication list from scratch. It does nothing when there are no
        /// legs; otherwise it clears every leg's list and walks the ADP, NP and eNP layer
        /// quadtrees. Every child of legVisuals must be a LegVisual, or the foreach cast throws
        /// InvalidCastException. Layer visibility is not checked, so hidden layers still
        /// contribute.
        /// </summary>
        private void RouteAnalysis(ContainerVisual legVisuals)
        {
            if (legVisuals.Children.Count == 0)
                return;

            var layersToHitTest = GetLayersToHitTest();
            // reset
            foreach (LegVisual legVisual in legVisuals.Children)
            {
                legVisual.Leg.Publications.Clear();
            }

            foreach (var layer in layersToHitTest)
            {
                RouteAnalysesVisuals(legVisuals, layer);
            }
        }

        /// <summary>
        /// Recurses through nested quadtree nodes and, for each publication visual, tests every
        /// projected coverage geometry against the legs. A publication is added to each hit leg at
        /// most once, even when several geometries hit it. Only visuals still parented under these
        /// layer quadtrees are reached; ones currently in the excluded, selected, highlighted or
        /// attention containers are not visited.
        /// </summary>
        private void RouteAnalysesVisuals(ContainerVisual legVisuals, Visual visual)
        {
            if (visual is QuadTreeNodeVisual quadTreeNodeVisual)
            {
                foreach (var child in quadTreeNodeVisual.Children)
                {
                    RouteAnalysesVisuals(legVisuals, child);
                }

                return;
            }

            if (visual is PublicationVisual publicationVisual)
            {
                foreach (Geometry geometry in publicationVisual.ProjectedCoverage)
                {
                    if (RouteHitTest.LegHitTests(geometry, legVisuals, out List<RouteVisual> routeVisuals))
                    {
                        foreach (var legVisual in routeVisuals.Cast<LegVisual>())
                        {
                            if (!legVisual.Leg.Publications.Contains(publicationVisual.Coverage.Publication))
                            {
                                legVisual.Leg.Publications.Add(publicationVisual.Coverage.Publication);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the layer quadtrees of the ADP, NP and eNP types, in that order. First throws
        /// InvalidOperationException if any of those type names is missing, and each of their
        /// layers must have a quadtree from Load.
        /// </summary>
        private List<QuadTreeNodeVisual> GetLayersToHitTest()
        {
            var layersToHitTest = new List<QuadTreeNodeVisual>();
            var layers = new List<PublicationLayerModel>();
            var types = new DataManagerFactory().DataManager.GetPublicationTypes();

            // ADP coverage
            layers.AddRange(types.First(p => p.Name == "ADP").Layers);
            // NP coverage
            layers.AddRange(types.First(p => p.Name == "NP").Layers);
            // eNP coverage
            layers.AddRange(types.First(p => p.Name == "eNP").Layers);

            foreach (var layer in layers)
            {
                QuadTreeNodeVisual visual = CoverageVisuals[layer];
                layersToHitTest.Add(visual);
            }

            return layersToHitTest;
        }
    }
}
