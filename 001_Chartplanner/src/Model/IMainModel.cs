using Chartplanner.CpModel.Undoable;
using Chartplanner.EncViewer.RouteChecks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace Chartplanner.Model
{
    /// <summary>
    /// The MainModel interface.
    /// </summary>
    public interface IMainModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when the main window changes size, together with OnMainWindowSizeChanged.
        /// </summary>
        event SizeChangedEventHandler MainWindowSizeChanged;

        /// <summary>
        /// Gets the application title.
        /// </summary>
        /// <value>
        /// The application title.
        /// </value>
        string ApplicationTitle { get; }

        /// <summary>
        /// Gets the ship name.
        /// </summary>
        /// <value>
        /// The ship name.
        /// </value>
        string ShipName { get; }

        /// <summary>
        /// Gets a value indicating whether display Adp is enabled.
        /// </summary>
        /// <value>
        /// The display adp.
        /// </value>
        bool DisplayAdp { get; }

        /// <summary>
        /// Gets a value indicating whether display ENP is enabled.
        /// </summary>
        /// <value>
        /// The display ENP.
        /// </value>
        bool DisplayEnp { get; }

        /// <summary>
        /// Gets or sets a value indicating whether display marpol is enabled.
        /// </summary>
        /// <value>
        /// The display marpol.
        /// </value>
        bool DisplayMarpol { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether display metrics is enabled.
        /// </summary>
        /// <value>
        /// The display metrics.
        /// </value>
        bool DisplayMetrics { get; set; }

        /// <summary>
        /// Gets a value indicating whether display paper adp is enabled.
        /// </summary>
        /// <value>
        /// The display paper adp.
        /// </value>
        bool DisplayPaperAdp { get; }

        /// <summary>
        /// Gets a value indicating whether display paper SD is enabled.
        /// </summary>
        /// <value>
        /// The display paper SD.
        /// </value>
        bool DisplayPaperSD { get; }

        /// <summary>
        /// Gets or sets a value indicating whether display publications is enabled.
        /// </summary>
        /// <value>
        /// The display publications.
        /// </value>
        bool DisplayPublications { get; set; }

        /// <summary>
        /// Gets or sets the enc order window text.
        /// </summary>
        /// <value>
        /// The enc order window text.
        /// </value>
        string EncOrderWindowText { get; set; }

        /// <summary>
        /// Gets or sets the enc type text.
        /// </summary>
        /// <value>
        /// The enc type text.
        /// </value>
        string EncTypeBaseCdText { get; set; }

        /// <summary>
        /// Gets or sets the enc type text.
        /// </summary>
        /// <value>
        /// The enc type text.
        /// </value>
        string EncTypeUpdateCdText { get; set; }

        /// <summary>
        /// Gets or sets the enc update window text.
        /// </summary>
        /// <value>
        /// The enc update window text.
        /// </value>
        string EncUpdateWindowText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the visibility of the encupdate button.
        /// </summary>
        /// <value>
        /// The visibility of the encupdate button.
        /// </value>
        Visibility EncUpdateButtonVisibility { get; set; }

        /// <summary>
        /// Gets a value indicating whether the catalog contains ebooks.
        /// </summary>
        /// <value>
        /// The eBooks.
        /// </value>
        bool CatalogContainsEbooks { get; }

        /// <summary>
        /// Gets or sets a value indicating whether use ADP is enabled.
        /// </summary>
        /// <value>
        /// The use ADP.
        /// </value>
        bool UseADP { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether use Enp is enabled.
        /// </summary>
        /// <value>
        /// The use Enp.
        /// </value>
        bool UseEnp { get; set; }

        /// <summary>
        /// Gets a value indicating whether use paper ADP is enabled.
        /// </summary>
        /// <value>
        /// The use paper ADP.
        /// </value>
        bool UsePaperADP { get; }

        /// <summary>
        /// Gets a value indicating whether use paper SD is enabled.
        /// </summary>
        /// <value>
        /// The use paper SD.
        /// </value>
        bool UsePaperSD { get; }

        /// <summary>
        /// Gets or sets a value indicating whether ntm loaded is enabled.
        /// </summary>
        /// <value>
        /// The ntm loaded.
        /// </value>
        bool NtmLoaded { get; set; }

        /// <summary>
        /// Gets the contextual layers.
        /// </summary>
        /// <value>
        /// The contextual layers.
        /// </value>
        ReadOnlyCollection<ContextualLayerMapLayer> ContextualLayers { get; }

        /// <summary>
        /// Gets or sets a value indicating whether show contextual layers is enabled.
        /// </summary>
        /// <value>
        /// The show contextual layers.
        /// </value>
        bool ShowContextualLayers { get; set; }

        /// <summary>
        /// Gets the wms layers.
        /// </summary>
        /// <value>
        /// The wms layers.
        /// </value>
        ReadOnlyCollection<WmsLayerMapLayer> WmsLayers { get; }

        /// <summary>
        /// Gets or sets a value indicating whether show wms layers is enabled.
        /// </summary>
        /// <value>
        /// The show wms layers.
        /// </value>
        bool ShowWmsLayers { get; set; }

        /// <summary>
        /// Gets the working set.
        /// </summary>
        /// <value>
        /// The working set.
        /// </value>
        ObservableCollection<Publication> WorkingSet { get; }

        /// <summary>
        /// Gets a value indicating whether working set has items is enabled.
        /// </summary>
        bool WorkingSetHasItems { get; }

        /// <summary>
        /// Changes the WorkingSet collection, which is observable.
        /// </summary>
        void AddToWorkingSet(Publication publication);

        void RemoveFromWorkingSet(Publication publication);

        /// <summary>
        /// Check this before adding, to avoid adding the same publication twice.
        /// </summary>
        bool WorkingSetContains(Publication publication);

        /// <summary>
        /// A public handler for changes to the WorkingSet collection.
        /// </summary>
        void WorkingSet_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);

        /// <summary>
        /// Raised when the working set changes.
        /// </summary>
        event EventHandler OnWorkingSetUpdated;

        /// <summary>
        /// Gets the permits.
        /// </summary>
        /// <value>
        /// The permits.
        /// </value>
        ObservableCollection<Permit> Permits { get; }

        /// <summary>
        /// Adds the permits.
        /// </summary>
        /// <param name="permits">
        /// The permits.
        /// </param>
        /// <param name="askToAddExpiredPermits">
        /// The ask to add expired permits.
        /// </param>
        void AddPermits(ICollection<Permit> permits, bool askToAddExpiredPermits);

        /// <summary>
        /// Gets the publications.
        /// </summary>
        /// <value>
        /// The publications.
        /// </value>
        List<Publication> Publications { get; }

        /// <summary>
        /// Gets the publication types.
        /// </summary>
        /// <value>
        /// The publication types.
        /// </value>
        ReadOnlyCollection<PublicationType> PublicationTypes { get; }

        /// <summary>
        /// Gets a value indicating whether has selected publications.
        /// </summary>
        /// <value>
        /// The has selected publications.
        /// </value>
        bool HasSelectedPublications { get; }

        /// <summary>
        /// Adds the selection.
        /// </summary>
        /// <param name="publications">
        /// The publications.
        /// </param>
        void AddSelection(ICollection<Publication> publications);

        /// <summary>
        /// Removes the publications.
        /// </summary>
        /// <param name="publications">
        /// The publications.
        /// </param>
        void RemovePublications(ICollection<Publication> publications);

        /// <summary>
        /// Toggles the is selected.
        /// </summary>
        /// <param name="publications">
        /// The publications.
        /// </param>
        void ToggleIsSelected(ICollection<Publication> publications);

        /// <summary>
        /// Gets the publication by name.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="Publication"/>.
        /// </returns>
        Publication GetPublicationByName(string id);

        /// <summary>
        /// Gets the publication by name.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="importAsPaper">
        /// The import as paper.
        /// </param>
        /// <returns>
        /// The <see cref="Publication"/>.
        /// </returns>
        Publication GetPublicationByName(string id, bool importAsPaper);

        /// <summary>
        /// Gets publication by type and name
        /// </summary>
        Publication GetPublicationByTypeAndName(string id);

        /// <summary>
        /// Gets or sets track ship.
        /// </summary>
        /// <value>
        /// The track ship.
        /// </value>
        Dictionary<int, string> TrackShips { get; set; }

        /// <summary>
        /// Gets or sets track ship id.
        /// </summary>
        /// <value>
        /// The track ship id.
        /// </value>
        int TrackShipId { get; set; }

        /// <summary>
        /// Gets or sets track ship route from.
        /// </summary>
        /// <value>
        /// The track ship route from.
        /// </value>
        System.DateTime TrackShipRouteFrom { get; set; }

        /// <summary>
        /// Gets or sets track ship route to.
        /// </summary>
        /// <value>
        /// The track ship route to.
        /// </value>
        System.DateTime TrackShipRouteTo { get; set; }

        /// <summary>
        /// Gets or sets of the route.
        /// </summary>
        IRoute Route { get; set; }

        /// <summary>
        /// The clear route.
        /// </summary>
        void ClearRoute();

        /// <summary>
        /// Changes the route being used.
        /// </summary>
        /// <param name="route">
        /// The route.
        /// </param>
        void ChangeRoute(IRoute route);

        /// <summary>
        /// The load track ship route.
        /// </summary>
        void LoadTrackShipRoute();

        /// <summary>
        /// The load track ship cell usage.
        /// </summary>
        void LoadTrackShipCellUsage();

        /// <summary>
        /// Changes the position of a specified Waypoint.
        /// </summary>
        /// <param name="waypoint">
        /// The waypoint.
        /// </param>
        /// <param name="position">
        /// The position.
        /// </param>
        /// <param name="merge">
        /// The merge.
        /// </param>
        void ChangeWaypointPosition(IWaypoint waypoint, Point position, bool merge);

        /// <summary>
        /// Adds a waypoint to the end of the route.
        /// </summary>
        /// <param name="waypoint">
        /// The waypoint.
        /// </param>
        void AddWaypoint(IWaypoint waypoint);

        /// <summary>
        /// Inserts a waypoint at a specific position in the route.
        /// </summary>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="waypoint">
        /// The waypoint.
        /// </param>
        void InsertWaypoint(int index, IWaypoint waypoint);

        /// <summary>
        /// Removes a waypoint from the route.
        /// </summary>
        /// <param name="waypoint">
        /// The waypoint.
        /// </param>
        void RemoveWaypoint(IWaypoint waypoint);

        /// <summary>
        /// The set leg type.
        /// </summary>
        /// <param name="waypoint">
        /// The waypoint.
        /// </param>
        /// <param name="legtype">
        /// The legtype.
        /// </param>
        void SetLegType(IWaypoint waypoint, LegType legtype);

        /// <summary>
        /// The new.
        /// </summary>
        void New();

        /// <summary>
        /// The redo.
        /// </summary>
        void Redo();

        /// <summary>
        /// Gets a value indicating whether can redo is enabled.
        /// </summary>
        /// <value>
        /// The can redo.
        /// </value>
        bool CanRedo { get; }

        /// <summary>
        /// Gets the redo tip.
        /// </summary>
        /// <value>
        /// The redo tip.
        /// </value>
        string RedoTip { get; }

        /// <summary>
        /// The undo.
        /// </summary>
        void Undo();

        /// <summary>
        /// Gets a value indicating whether can undo is enabled.
        /// </summary>
        /// <value>
        /// The can undo.
        /// </value>
        bool CanUndo { get; }

        /// <summary>
        /// Gets the undo tip.
        /// </summary>
        /// <value>
        /// The undo tip.
        /// </value>
        string UndoTip { get; }

        /// <summary>
        /// Gets the route change monitor.
        /// </summary>
        /// <value>
        /// The route change monitor.
        /// </value>
        RouteChangeMonitor RouteChangeMonitor { get; }

        /// <summary>
        /// Gives access to the dispatcher for route checks.
        /// </summary>
        IRouteCheckDispatcher RouteCheckDispatcher { get; }

        /// <summary>
        /// The dispose.
        /// </summary>
        void Dispose();

        /// <summary>
        /// The on start suspending visual actions.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        void OnStartSuspendingVisualActions(object sender, System.EventArgs e);

        /// <summary>
        /// The on resume visual actions.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        void OnResumeVisualActions(object sender, System.EventArgs e);

        /// <summary>
        /// The on main window size changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        void OnMainWindowSizeChanged(object sender, SizeChangedEventArgs e);

        /// <summary>
        /// Registers a LegAndWaypointEditedUndoableAction
        /// </summary>
        void RegisterLegAndWaypointEditUndoableAction(LegAndWaypointEditUndoableAction action);
    }
}
