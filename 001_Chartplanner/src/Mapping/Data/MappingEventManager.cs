/*
 * Serves as a single hub for the mapping component's events. Each of the 25 events has one Invoke
 * method that raises it only when it has subscribers, so invoking with no handlers does nothing.
 * Most methods send the manager itself as sender, with the arguments wrapped in a new event-args
 * object. The two collection-changed methods instead pass on the original sender and arguments.
 * Handlers run synchronously in the order they subscribed, so an Invoke call returns only after
 * every handler has finished.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using Chartplanner.Mapping.EventArguments;

namespace Chartplanner.Mapping.Data
{
    public class MappingEventManager
    {
        // Event handlers
        public event EventHandler<KmlEventArgs> LoadKml;
        public event EventHandler<KmlEventArgs> UnloadKml;
        public event EventHandler<RectEventArgs> DrawArea;
        public event EventHandler ClearArea;
        public event EventHandler<MainModelEventArgs> MainModelChanged;
        public event EventHandler<PublicationEventArgs> SetAttention;
        public event EventHandler ResetAttention;
        public event EventHandler<UpdateToolTipEventArgs> UpdateToolTip;
        public event EventHandler SelectPublications;
        public event EventHandler UnselectPublications;
        public event EventHandler SelectPublicationsFromRoute;
        public event EventHandler RouteChanged;
        public event EventHandler RouteHitTest;
        public event EventHandler RemoveHighlight;
        public event EventHandler PublicationsHighlightedChanged;
        /// <summary>
        /// These use the collection handler type, so subscribers receive the change details exactly
        /// as forwarded by the matching Invoke methods.
        /// </summary>
        public event NotifyCollectionChangedEventHandler WaypointsCollectionChanged;
        public event NotifyCollectionChangedEventHandler LegsCollectionChanged;
        public event EventHandler UpdatingVisuals;
        public event EventHandler<ShowWaypointEditWindowEventArgs> ShowWaypointEditWindow;
        public event EventHandler CloseTempPopup;
        /// <summary>
        /// Uses the project's own SizeChangedEventArgs from the EventArguments namespace, not the
        /// WPF type of the same name.
        /// </summary>
        public event EventHandler<EventArguments.SizeChangedEventArgs> SizeChanged;
        public event EventHandler PositionChanged;
        public event EventHandler ZoomLevelChanged;
        public event EventHandler EncViewerSettingsChanged;
        public event EventHandler<TurnValidationErrorsChangedEventArgs> TurnValidationErrorsChanged;

        public void InvokeRouteChanged()
        {
            RouteChanged?.Invoke(this, new EventArgs());
        }

        public void InvokeRouteHitTest()
        {
            RouteHitTest?.Invoke(this, new EventArgs());
        }

        [Debugging.ShouldBeCalledOncePerUserAction]
        public void InvokeDrawArea(Rect rect)
        {
            DrawArea?.Invoke(this, new RectEventArgs(rect));
        }

        [Debugging.ShouldBeCalledOncePerUserAction]
        public  void InvokeClearArea()
        {
            ClearArea?.Invoke(this, new EventArgs());
        }

        public void InvokeSelectPublications()
        {
            SelectPublications?.Invoke(this, new EventArgs());
        }

        public void InvokeUnselectPublications()
        {
            UnselectPublications?.Invoke(this, new EventArgs());
        }

        public void InvokeRemoveHighlight()
        {
            RemoveHighlight?.Invoke(this, new EventArgs());
        }
        
        public void InvokePublicationsHighlightedChanged()
        {
            // Passes null instead of an EventArgs instance, so handlers of this event must not
            // read their e argument.
            PublicationsHighlightedChanged?.Invoke(this, null);
        }

        public void InvokeShowWaypointEditWindow(ChartplannerMapping.Visuals.WaypointVisual waypointVisual, Model.IMainModel mainModel)
        {
            ShowWaypointEditWindow?.Invoke(this, new ShowWaypointEditWindowEventArgs(waypointVisual, mainModel));
        }

        public void InvokeCloseTempPopup()
        {
            CloseTempPopup?.Invoke(this, new EventArgs());
        }

        public void InvokeUpdateToolTip(ChartplannerMapping.Visuals.MappingVisual lastHitMappingVisual)
        {
            UpdateToolTip?.Invoke(this, new UpdateToolTipEventArgs(lastHitMappingVisual));
        }

        public void InvokeSelectPublicationsFromRoute()
        {
            SelectPublicationsFromRoute?.Invoke(this, new EventArgs());
        }

        public void InvokeLoadKml(Uri uri)
        {
            LoadKml?.Invoke(this, new KmlEventArgs(uri));
        }

        public void InvokeUnLoadKml(Uri uri)
        {
            UnloadKml?.Invoke(this, new KmlEventArgs(uri));
        }

        public void InvokeWaypointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Forwards the caller's sender, so handlers see the collection that changed rather
            // than this manager.
            WaypointsCollectionChanged?.Invoke(sender, e);
        }

        public void InvokeLegsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LegsCollectionChanged?.Invoke(sender, e);
        }

        public void InvokeResetAttention()
        {
            ResetAttention?.Invoke(this, new EventArgs());
        }

        public void InvokeSetAttention(Model.Publication publication)
        {
            SetAttention?.Invoke(this, new PublicationEventArgs(publication));
        }

        public void InvokeMainModelChanged(Model.IMainModel mainModel)
        {
            // The model is wrapped as given; a null model is not filtered out here.
            MainModelChanged?.Invoke(this, new MainModelEventArgs(mainModel));
        }

        public void InvokeUpdatingVisuals()
        {
            UpdatingVisuals?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// These internal methods can be called only from inside this assembly, although any holder
        /// of the manager can subscribe to the events.
        /// </summary>
        internal void InvokeSizeChanged(Size newSize)
        {
            SizeChanged?.Invoke(this, new EventArguments.SizeChangedEventArgs(newSize));
        }

        internal void InvokePositionChanged()
        {
            PositionChanged?.Invoke(this, new EventArgs());
        }

        internal void InvokeZoomLevelChanged()
        {
            ZoomLevelChanged?.Invoke(this, new EventArgs());
        }

        internal void InvokeEncViewerSettingsChanged()
        {
            EncViewerSettingsChanged?.Invoke(this, new EventArgs());
        }

        internal void InvokeTurnValidationErrorsChanged(string errors)
        {
            TurnValidationErrorsChanged?.Invoke(this, new TurnValidationErrorsChangedEventArgs(errors));
        }
    }
}
