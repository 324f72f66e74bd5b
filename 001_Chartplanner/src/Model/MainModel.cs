/*
 * Holds the planner's central state: a publication catalog loaded once at construction and indexed
 * by type and name, a working set of publications mirrored in a hash set, permits, the current
 * route, and display toggles that reach bound views through property-change notifications. Edits
 * to the working set, permits and route are wrapped in undoable actions and passed to Do, which
 * runs each one and pushes it on an undo stack; Undo and Redo move actions between two stacks and
 * refresh their tooltip texts. Changes to the working set recompute derived flags, and a
 * suspend/resume pair can batch those recomputations into one. A license change resets the model
 * through New on the UI dispatcher, and Dispose removes the event subscriptions made in the
 * constructor.
 */
using Chartplanner.CpModel.Undoable;
using Chartplanner.EncViewer.RouteChecks;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.CatalogUpdateManager.Repository;
using Chartplanner.Manager.FileManager.RouteFileManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Mapping.Debugging;
using Chartplanner.Services.EncUpdateService;
using Chartplanner.Services.EncUpdateService.Controller;
using Chartplanner.Services.OrderService;
using Chartplanner.Windows;
using Chartplanner.WpfUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Chartplanner.Model
{
    /// <summary>
    /// Implements IDisposable because the constructor subscribes to static events on
    /// LicenseFactory.Manager and OrderWindowDataContext; those events keep a reference to this
    /// instance until RemoveEventHandlers runs.
    /// </summary>
    public class MainModel : ObservableBase, IDisposable, IMainModel, INotifyPropertyChanged
    {
        private bool _useEnp;
        private bool _displayPublications;
        private bool _displayMetrics;
        private bool _displayMarpol;
        private bool _useADP;

        /// <summary>
        /// Key is the type name in upper case followed by the publication name, so type "Enc" with
        /// name "UK2587" is stored as "ENCUK2587"; SortedList.Add throws on a repeated key, so two
        /// publications with the same type and name make the constructor fail.
        /// </summary>
        private readonly SortedList<string, Publication> _publicationIndex;

        /// <summary>
        /// Mirrors WorkingSet for constant-time membership checks; AddToWorkingSet,
        /// RemoveFromWorkingSet and New change both collections together.
        /// </summary>
        public readonly HashSet<Publication> WorkingHashSet;
        /// <summary>
        /// Holds actions applied through Do or Redo, most recent on top.
        /// </summary>
        private readonly Stack<UndoableAction> _undoStack;

        /// <summary>
        /// Filled only by Undo and emptied by every new Do, so redo is possible only right after
        /// one or more undos.
        /// </summary>
        private readonly Stack<UndoableAction> _redoStack;

        private int _trackShipId;

        /// <summary>
        /// DateTime.MinValue means the date has not been chosen yet; the getter then fills in a
        /// default.
        /// </summary>
        private DateTime _trackShipRouteFrom;

        private DateTime _trackShipRouteTo;

        /// <summary>
        /// Cached result of the track-ship lookup, filled on the first read of TrackShips.
        /// </summary>
        private Dictionary<int, String> _trackShips;

        // contains all waypoints
        private IRoute _route;
        public event SizeChangedEventHandler MainWindowSizeChanged;

        /// <summary>
        /// Evaluated once, through the initializer of ApplicationTitle.
        /// </summary>
        private static String GetApplicationTitle()
        {
            return "Chartplanner " + ApplicationVersion.GetVersion();
        }


        /// <summary>
        /// The setter also announces UsePaperSD, DisplayEnp and DisplayPaperSD because those
        /// properties are computed from this flag and have no setters of their own; notifications
        /// go out even when the value has not changed.
        /// </summary>
        public bool UseEnp
        {

            get { return _useEnp; }
            set
            {
                _useEnp = value;
                RaisePropertyChanged("UseEnp");
                RaisePropertyChanged("UsePaperSD");
                RaisePropertyChanged("DisplayPublications");
                RaisePropertyChanged("DisplayEnp");
                RaisePropertyChanged("DisplayPaperSD");
            }
        }

        /// <summary>
        /// Always the opposite of UseEnp, so e-NP and paper mode are one stored flag.
        /// </summary>
        public bool UsePaperSD
        {
            get { return !UseEnp; }
        }

        /// <summary>
        /// True only when e-NP mode is on and publications are shown.
        /// </summary>
        public bool DisplayEnp
        {
            get { return UseEnp && DisplayPublications; }
        }

        public bool DisplayPaperSD
        {
            get { return UsePaperSD && DisplayPublications; }
        }

        /// <summary>
        /// Besides itself, it announces the four computed Display properties, since each of them
        /// combines this flag with UseEnp or UseADP.
        /// </summary>
        public bool DisplayPublications
        {

            get { return _displayPublications; }
            set
            {
                _displayPublications = value;
                RaisePropertyChanged("DisplayPublications");
                RaisePropertyChanged("DisplayEnp");
                RaisePropertyChanged("DisplayPaperSD");
                RaisePropertyChanged("DisplayAdp");
                RaisePropertyChanged("DisplayPaperAdp");
            }
        }

        public bool DisplayMetrics
        {

            get { return _displayMetrics; }
            set
            {
                _displayMetrics = value;
                RaisePropertyChanged("DisplayMetrics");
            }
        }

        public bool DisplayMarpol
        {
            get { return _displayMarpol; }
            set
            {
                _displayMarpol = value;
                RaisePropertyChanged("DisplayMarpol");
            }
        }

        /// <summary>
        /// True only when ADP mode is on and publications are shown.
        /// </summary>
        public bool DisplayAdp
        {
            get { return UseADP && DisplayPublications; }
        }

        public bool DisplayPaperAdp
        {
            get { return UsePaperADP && DisplayPublications; }
        }

        /// <summary>
        /// Like UseEnp, the setter announces every computed property that reads this flag, whether
        /// or not the value changed.
        /// </summary>
        public bool UseADP
        {

            get { return _useADP; }
            set
            {
                _useADP = value;
                RaisePropertyChanged("UseADP");
                RaisePropertyChanged("UsePaperADP");
                RaisePropertyChanged("DisplayPublications");
                RaisePropertyChanged("DisplayAdp");
                RaisePropertyChanged("DisplayPaperAdp");
            }
        }

        public bool UsePaperADP
        {
            get { return !UseADP; }
        }


        /// <summary>
        /// Loaded once in the constructor from the data manager and not reloaded later.
        /// </summary>
        public ReadOnlyCollection<PublicationType> PublicationTypes { get; private set; }

        public ReadOnlyCollection<ContextualLayerMapLayer> ContextualLayers { get; private set; }

        public ReadOnlyCollection<WmsLayerMapLayer> WmsLayers { get; private set; }

        /// <summary>
        /// Full catalog; GetPublicationByName scans this list, while GetPublicationByTypeAndName
        /// uses the sorted index built from it.
        /// </summary>
        public List<Publication> Publications { get; private set; }

        /// <summary>
        /// These text, visibility and layer flags are plain auto-properties: assigning them after
        /// binding raises no PropertyChanged, so views pick up only values present when they read
        /// them.
        /// </summary>
        public String EncTypeBaseCdText { get; set; }

        public String EncTypeUpdateCdText { get; set; }

        public String EncOrderWindowText { get; set; }

        public string EncUpdateWindowText { get; set; }

        public Visibility EncUpdateButtonVisibility { get; set; }

        public ObservableCollection<Publication> WorkingSet { get; private set; }

        public ObservableCollection<Permit> Permits { get; private set; }

        /// <summary>
        /// Created with this model after Route is set, and disposed in Dispose.
        /// </summary>
        public RouteChangeMonitor RouteChangeMonitor { get; }

        public IRouteCheckDispatcher RouteCheckDispatcher { get; }

        public bool ShowContextualLayers { get; set; }

        public bool ShowWmsLayers { get; set; }

        public string ApplicationTitle { get; } = GetApplicationTitle();

        /// <summary>
        /// Order matters: the undo stacks exist before any Do, the catalog is loaded before the
        /// index is built from it, Route is set before RouteChangeMonitor and RouteCheckDispatcher
        /// receive this model, and event handlers are attached last, once WorkingSet exists.
        /// </summary>
        public MainModel()
        {
            _undoStack = new Stack<UndoableAction>();
            _redoStack = new Stack<UndoableAction>();
            var encCatalogTypeFactory = new EncCatalogTypeFactory();
            // Picks the order-window text: the catalog type decides whether e-NP is named among
            // the orderable publications.
            var isAvcs = encCatalogTypeFactory.EncCatalogType.IsAvcs;

            EncTypeUpdateCdText = "ENCs updated until:";
            EncTypeBaseCdText = "Your latest ENC base CD:";
            EncOrderWindowText = isAvcs ? "Only ARCS/ENC and ADP can be ordered via Chartplanner" : "Only ARCS/ENC/e-NP and ADP can be ordered via Chartplanner";
            var dataManager = new DataManagerFactory().DataManager;
            PublicationTypes = dataManager.GetPublicationTypes();
            Publications = dataManager.GetPublications();


            _publicationIndex = new SortedList<string, Publication>();

            foreach (var publication in Publications)
            {
                // A catalog with two entries of the same type and name throws here, see the index
                // field.
                _publicationIndex.Add(publication.Type.Name.ToUpper() + publication.Name, publication);
            }

            ContextualLayers =
                new ReadOnlyCollection<ContextualLayerMapLayer>(new DataManagerFactory().DataManager.GetContextualLayers());

            WmsLayers = new ReadOnlyCollection<WmsLayerMapLayer>(new DataManagerFactory().DataManager.GetWmsLayers());

            WorkingSet = new ObservableCollection<Publication>();
            WorkingHashSet = new HashSet<Publication>();
            Permits = new ObservableCollection<Permit>();
            // Qualified with Model because the Route property would otherwise hide the Route type;
            // assigning through the property raises PropertyChanged before any view is attached.
            Route = Model.Route.Create();
            RouteChangeMonitor = new RouteChangeMonitor(this);

            RouteCheckDispatcher = new RouteCheckDispatcher(this);
            CreateEventHandlers();
        }

        /// <summary>
        /// The NTM tab texts and ShipName are read from the current license, so they are
        /// re-announced; then New empties the working set, permits, layers, route and undo history.
        /// </summary>
        private void Manager_LicenseChanged()
        {
            RaisePropertyChanged("NtmTabHeaderText");
            RaisePropertyChanged("NtmTabEnabled");
            RaisePropertyChanged(nameof(ShipName));

            // Dispatcher.Invoke runs New synchronously on the dispatcher that owns the bound
            // collections; with no running WPF Application the reset is skipped.
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                Application.Current.Dispatcher.Invoke((Action)(() => New()));
            }
        }

        /// <summary>
        /// All three must hold: the license enables the NTM module, NTM data has finished loading,
        /// and no impersonation is active.
        /// </summary>
        public bool NtmTabEnabled
        {
            get { return LicenseFactory.Manager.CurrentLicense.DigitalNtmModule.IsModuleEnabled && NtmLoaded && !LicenseFactory.Manager.IsImpersonationActive; }
        }

        /// <summary>
        /// Checks run in a fixed order: loading first, then impersonation, then the module flag;
        /// for example NtmLoaded true, impersonation active and module disabled gives "Notice to
        /// Mariners (inactive)".
        /// </summary>
        public string NtmTabHeaderText
        {
            get
            {
                if (!NtmLoaded)
                {
                    return "Notice to Mariners (loading)";
                }

                if (LicenseFactory.Manager.IsImpersonationActive)
                {
                    var license = LicenseFactory.Manager.CurrentLicense.DigitalNtmModule.IsModuleEnabled ? "active" : "inactive";
                    return "Notice to Mariners (" + license + ")";
                }

                if (!LicenseFactory.Manager.CurrentLicense.DigitalNtmModule.IsModuleEnabled)
                {
                    return "Notice to Mariners (not enabled)";
                }
                return "Notice to Mariners";
            }
        }

        public int TrackShipId
        {
            get { return _trackShipId; }
            set
            {
                if (_trackShipId != value)
                {
                    _trackShipId = value;
                    RaisePropertyChanged(nameof(TrackShipId));
                }
            }
        }

        /// <summary>
        /// The getter defaults an unset start to one month before now. The setter clamps the start
        /// to no earlier than two years ago and, when the end is not after it, moves the end to one
        /// day after the start; for example setting 10 March while the end is 5 March gives an end
        /// of 11 March.
        /// </summary>
        public DateTime TrackShipRouteFrom
        {
            get { if (_trackShipRouteFrom == DateTime.MinValue) _trackShipRouteFrom = DateTime.Now.AddMonths(-1); return _trackShipRouteFrom; }
            set
            {
                if (_trackShipRouteFrom == value) return;
                _trackShipRouteFrom = value;
                if (_trackShipRouteFrom < DateTime.Now.AddYears(-2)) _trackShipRouteFrom = DateTime.Now.AddYears(-2);
                // Goes through the TrackShipRouteTo setter, whose own check then finds start
                // before end and does not call back here.
                if (TrackShipRouteTo <= _trackShipRouteFrom) TrackShipRouteTo = _trackShipRouteFrom.AddDays(1);
                RaisePropertyChanged(nameof(TrackShipRouteFrom));
            }
        }

        /// <summary>
        /// The getter defaults an unset end to now. The setter applies the same two-year floor and,
        /// when the start is not before the end, moves the start to one day before it; the start's
        /// setter then applies its own floor, so one assignment can pass through both setters.
        /// </summary>
        public DateTime TrackShipRouteTo
        {
            get { if (_trackShipRouteTo == DateTime.MinValue) _trackShipRouteTo = DateTime.Now; return _trackShipRouteTo; }
            set
            {
                if (_trackShipRouteTo == value) return;
                _trackShipRouteTo = value;
                if (_trackShipRouteTo < DateTime.Now.AddYears(-2)) _trackShipRouteTo = DateTime.Now.AddYears(-2);
                if (TrackShipRouteFrom >= _trackShipRouteTo) TrackShipRouteFrom = _trackShipRouteTo.AddDays(-1);
                RaisePropertyChanged(nameof(TrackShipRouteTo));
            }
        }

        /// <summary>
        /// Returns null unless the DistributorChartplanner global setting is true; otherwise the
        /// list is loaded once and cached. Assigning null through the setter makes the next read
        /// load it again.
        /// </summary>
        public Dictionary<int, String> TrackShips
        {
            get { return GlobalSettingsManager.GetSetting<bool>(s => s.DistributorChartplanner) ? _trackShips ?? (_trackShips = Manager.EncTrackManager.GetAvailibleTrackShips.Get()) : null; }
            set
            {
                if (_trackShips == value) return;
                _trackShips = value;
                RaisePropertyChanged(nameof(TrackShips));
            }
        }

        /// <summary>
        /// Fetches the chosen ship's waypoints for the selected date range into a fresh route. With
        /// no waypoints the current route stays untouched; otherwise ClearRoute and ChangeRoute run
        /// as two separate undo entries.
        /// </summary>
        public void LoadTrackShipRoute()
        {
            IRoute route = Model.Route.Create();
            List<Waypoint> waypoints = Manager.EncTrackManager.GetShipsRoute.Get(TrackShipId, TrackShipRouteFrom, TrackShipRouteTo);

            if (waypoints.Count == 0)
            {
                return;
            }

            ClearRoute();

            foreach (var waypoint in waypoints)
            {
                route.Waypoints.Add(waypoint);
            }

            ChangeRoute(route);

        }

        /// <summary>
        /// Looks up each cell code used by the chosen ship in the date range and adds the matches
        /// to the working set in one undoable action.
        /// </summary>
        public void LoadTrackShipCellUsage()
        {
            // get "used cellcodes" for ship
            int countNotFound = 0;
            List<String> cellCodes = Manager.EncTrackManager.GetEncTrackShipCellCodes.Get(TrackShipId, TrackShipRouteFrom, TrackShipRouteTo);

            if (cellCodes.Count == 0)
            {
                return;
            }
            List<Publication> pubs = new List<Publication>();

            // check if cellcodes are available for distributor (not by chartplanner) and warn afterwards.
            foreach (var cellCode in cellCodes)
            {
                try
                {
                    // The one-argument overload prefers the type whose name sorts last when
                    // several types share the name; any exception from the lookup is counted as
                    // not found instead of stopping the loop.
                    var publication = GetPublicationByName(cellCode);
                    if (publication == null)
                    {
                        countNotFound++;
                        continue;
                    }
                    pubs.Add(publication);
                }
                catch (Exception)
                {
                    countNotFound++;
                }

            }

            // The user learns only how many codes were missing; the publications that were found
            // are still added below.
            if (countNotFound > 0)
            {
                var userInteractionFactory = new UserInteractionFactory();
                var request = new InformUserRequest
                              {
                                  Title = $"{countNotFound} publications were not found",
                                  Message = "Some publications are not contained within the current catalog."
                              };
                userInteractionFactory.InformUser.Inform(request, null);
            }

            // Runs even when no code matched, in which case an action for an empty list is pushed
            // on the undo stack.
            AddSelection(pubs);
        }

        /// <summary>
        /// Notification is raised only when a different route object is assigned; edits to the
        /// waypoints of the same route do not raise it.
        /// </summary>
        public IRoute Route
        {
            get { return _route; }
            set
            {
                if (_route != value)
                {
                    _route = value;
                    RaisePropertyChanged("Route");
                }
            }
        }

        private bool _canEncUpdate;
        private bool _hasSelectedPublications;
        private bool _workingSetHasItems;
        /// <summary>
        /// While true, WorkingSet_CollectionChanged only records that a change happened instead of
        /// recomputing the flags.
        /// </summary>
        private bool _suspendWorkingSetCollectionChanged;
        /// <summary>
        /// Records that at least one working-set change arrived during a suspension, so the resume
        /// handler knows to replay once.
        /// </summary>
        private bool _requiresWorkingSetCollectionChanges;

        public bool WorkingSetHasItems
        {
            get { return _workingSetHasItems; }

            private set
            {
                if (_workingSetHasItems != value)
                {
                    _workingSetHasItems = value;

                    RaisePropertyChanged("WorkingSetHasItems");
                }
            }
        }

        public bool CanEncUpdate
        {
            get { return _canEncUpdate; }
            private set
            {
                if (_canEncUpdate != value)
                {
                    _canEncUpdate = value;

                    RaisePropertyChanged("CanEncUpdate");
                }
            }
        }

        public bool HasSelectedPublications
        {
            get { return _hasSelectedPublications; }
            private set
            {
                if (_hasSelectedPublications != value)
                {
                    _hasSelectedPublications = value;

                    RaisePropertyChanged("HasSelectedPublications");
                }
            }
        }

        public event EventHandler OnWorkingSetUpdated;

        /// <summary>
        /// Clears the pending flag first, so only changes made during this suspension cause a
        /// replay.
        /// </summary>
        public void OnStartSuspendingVisualActions(object sender, EventArgs e)
        {
            _requiresWorkingSetCollectionChanges = false;
            _suspendWorkingSetCollectionChanged = true;
        }

        public void OnResumeVisualActions(object sender, EventArgs e)
        {
            // Suspension is lifted before the replay, otherwise the replayed call would be
            // deferred again.
            _suspendWorkingSetCollectionChanged = false;

            if (_requiresWorkingSetCollectionChanges)
            {
                // Called with null event args; the handler reads the whole collection and never
                // uses the args.
                WorkingSet_CollectionChanged(this, null);
                _requiresWorkingSetCollectionChanges = false;
            }
        }

        /// <summary>
        /// Recomputes WorkingSetHasItems, CanEncUpdate and HasSelectedPublications from the whole
        /// collection. OnWorkingSetUpdated is raised both before and after the flags are updated,
        /// so subscribers see both states.
        /// </summary>
        public void WorkingSet_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_suspendWorkingSetCollectionChanged)
            {
                _requiresWorkingSetCollectionChanges = true;
                return;
            }

            WorkingSetHasItems = WorkingSet.Count > 0;

            // Matches the type name "ENC" exactly, the same filter OpenEncUpdateWindow uses for
            // its request.
            var anyENCSelected = WorkingSet.Any(p => p.IsSelected && p.Type.Name == "ENC");

            OnWorkingSetUpdated?.Invoke(this, new EventArgs());

            if (WorkingSetHasItems)
            {
                CanEncUpdate = anyENCSelected;
                HasSelectedPublications = WorkingSet.Any(p => p.IsSelected);
            }
            else
            {
                // With an empty working set both flags fall to false, which disables the ENC
                // update and order commands.
                CanEncUpdate = false;
                HasSelectedPublications = false;
            }

            OnWorkingSetUpdated?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Get publication by type and name (maybe duplicates name overall but never for same type).
        /// For instance type=ENC;  name=UK2587 or type=PAPER; name=UK2587_3
        /// </summary>
        /// <param name="id"></param>
        /// <returns>an existing publication or null</returns>
        public Publication GetPublicationByTypeAndName(String id)
        {
            // A null id throws from Contains inside TranslatePublicationId; the id must already
            // have the type-then-name form of the index keys.
            id = TranslatePublicationId(id);

            // Binary search on the sorted keys; a negative index means no such key.
            int index = _publicationIndex.IndexOfKey(id);

            if (index < 0)
            {
                return null;
            }

            return _publicationIndex.Values[index];
        }

        /// <summary>
        /// Method translates passed value to the correct value.
        /// This check is necessary because of incompatibilities between digital sd and paper sd
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string TranslatePublicationId(string id)
        {
            // Every occurrence of "eNP" is replaced, including any inside the name part, so
            // "eNPNP100" becomes "ENPNP100" to match the upper-cased type prefix of the index
            // keys.
            if (id.Contains("eNP"))
            {
                return id.Replace("eNP", "ENP");
            }
            return id;
        }

        /// <summary>
        /// Get publication by unique name (if this case is relevant)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="importAsPaper">true: files are imported like paper chart catalogs</param>
        /// <returns>existing publication or null</returns>
        public Publication GetPublicationByName(String id, bool importAsPaper)
        {
            // When several types share a name, the type name decides: ascending order picks the
            // first alphabetically, descending the last. With "ENC" and "PAPER" both holding
            // UK2587, false returns the ENC entry and true returns the PAPER entry.
            if (!importAsPaper)
            {
                return Publications.Where(p => p.Name == id).OrderBy(p => p.Type.Name).FirstOrDefault();
            }

            return Publications.Where(p => p.Name == id).OrderByDescending(p => p.Type.Name).FirstOrDefault();
        }
        /// <summary>
        /// See "GetPublicationByName(String id, bool importAsPaper)"
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Publication GetPublicationByName(String id)
        {
            // Defaults to the paper ordering, which LoadTrackShipCellUsage relies on.
            return GetPublicationByName(id, true);
        }

        public bool WorkingSetContains(Publication publication)
        {
            return WorkingHashSet.Contains(publication);
        }

        /// <summary>
        /// Resets the model directly rather than through Do, so the reset cannot be undone and both
        /// undo stacks are emptied at the end.
        /// </summary>
        public void New()
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited; each removal
            // raises CollectionChanged, and each publication is deselected first.
            for (var index = WorkingSet.Count - 1; index >= 0; index--)
            {
                WorkingSet[index].IsSelected = false;
                WorkingSet.RemoveAt(index);
            }
            WorkingHashSet.Clear();

            for (var index = Permits.Count - 1; index >= 0; index--)
            {
                // Clears the publication's reference to its permit before the permit leaves the
                // list.
                Permits[index].Publication.Permit = null;
                Permits.RemoveAt(index);
            }

            foreach (var publicationType in PublicationTypes)
            {
                foreach (var publicationLayer in publicationType.Layers)
                {
                    publicationLayer.IsEnabled = false;
                }
                publicationType.IsEnabled = false;
            }

            Route.Waypoints.Clear();

            _undoStack.Clear();
            _redoStack.Clear();
        }

        /// <summary>
        /// Each public edit wraps its change in an undoable action and passes it to Do, which
        /// enables undo and clears redo.
        /// </summary>
        public void AddSelection(ICollection<Publication> publications)
        {
            Do(new AddPublicationsUndoableAction(publications));
        }

        public void RemovePublications(ICollection<Publication> publications)
        {
            Do(new RemovePublicationsUndoableAction(publications));
        }

        public void ToggleIsSelected(ICollection<Publication> publications)
        {
            Do(new ToggleIsSelectedUndoableAction(publications));
        }

        public void SetLegType(IWaypoint waypoint, LegType legType)
        {
            // An unchanged leg type is skipped, so no empty undo entry is created.
            if (waypoint.LegType != legType)
            {
                Do(new SetLegTypeUndoableAction(waypoint, legType));
            }
        }

        public void AddPermits(ICollection<Permit> permits, bool askToAddExpiredPermits)
        {
            Do(new AddPermitsUndoableAction(permits, askToAddExpiredPermits));
        }

        public void AddWaypoint(IWaypoint waypoint)
        {
            // Inserting at the current count appends to the end of the route.
            Do(new InsertWaypointUndoableAction(_route.Waypoints.Count, waypoint));
        }

        public void InsertWaypoint(int index, IWaypoint waypoint)
        {
            Do(new InsertWaypointUndoableAction(index, waypoint));
        }

        public void RemoveWaypoint(IWaypoint waypoint)
        {
            // The index is taken when the call is made; a waypoint not in the route yields -1 for
            // the action.
            Do(new RemoveWaypointUndoableAction(_route.Waypoints.IndexOf(waypoint)));
        }

        public void ChangeWaypointPosition(IWaypoint waypoint, Point position, bool merge)
        {
            // With merge true, the move is first offered to the top undo entry, so a dragged
            // waypoint can become one undo step.
            Do(new ChangePositionUndoableAction(waypoint, position), merge);
        }

        public void RegisterLegAndWaypointEditUndoableAction(LegAndWaypointEditUndoableAction action)
        {
            Do(action);
        }

        public void ClearRoute()
        {
            // Unlike New, clearing the route this way goes through the undo stack.
            Do(new ChangeRouteUndoableAction());
        }

        public void ChangeRoute(IRoute route)
        {
            Do(new ChangeRouteUndoableAction(route));
        }

        private void Do(UndoableAction action)
        {
            Do(action, false);
        }

        /// <summary>
        /// When merge is true the undo stack must not be empty, since Peek throws on an empty
        /// Stack. If the top entry accepts the merge, this method neither runs nor pushes the new
        /// action and UndoTip stays as it was; the redo stack is cleared in both cases.
        /// </summary>
        private void Do(UndoableAction action, bool merge)
        {
            using (new UserActionScope())
            {
                if (!merge || !(_undoStack.Peek()).Merge(action))
                {
                    action.Do(this);
                    _undoStack.Push(action);

                    UndoTip = "Undo " + action.Description;
                }

                _redoStack.Clear();
                RedoTip = null;
            }
        }

        /// <summary>
        /// Pop throws on an empty stack, so callers must check CanUndo first; the undone action
        /// moves to the redo stack.
        /// </summary>
        public void Undo()
        {
            using (new UserActionScope())
            {
                var action = _undoStack.Pop();
                action.Undo(this);
                _redoStack.Push(action);

                // The tip names the next action to undo, or is null when none is left; undoing
                // "Add waypoint" with one entry below it shows that entry's description.
                UndoTip = _undoStack.Count == 0 ? null : "Undo " + _undoStack.Peek().Description;
                RedoTip = "Redo " + action.Description;
            }
        }

        public bool CanUndo
        {
            get { return _undoStack.Count != 0; }
        }

        private string _undoTip;

        public string UndoTip
        {
            get { return _undoTip; }
            private set
            {
                if (_undoTip != value)
                {
                    _undoTip = value;
                    RaisePropertyChanged("UndoTip");
                }
            }
        }

        /// <summary>
        /// Re-runs the action through its own Do and moves it back to the undo stack; Pop throws
        /// when CanRedo is false.
        /// </summary>
        public void Redo()
        {
            using (new UserActionScope())
            {
                var action = _redoStack.Pop();
                action.Do(this);
                _undoStack.Push(action);

                UndoTip = "Undo " + action.Description;
                RedoTip = _redoStack.Count == 0 ? null : "Redo " + _redoStack.Peek().Description;
            }
        }

        public bool CanRedo
        {
            get { return _redoStack.Count != 0; }
        }

        private string _redoTip;

        public string RedoTip
        {
            get { return _redoTip; }
            private set
            {
                if (_redoTip != value)
                {
                    _redoTip = value;
                    RaisePropertyChanged("RedoTip");
                }
            }
        }

        private bool _ntmLoaded;        
        /// <summary>
        /// Also announces NtmTabEnabled and NtmTabHeaderText, which are computed from this flag.
        /// </summary>
        public bool NtmLoaded
        {
            get { return _ntmLoaded; }
            set
            {
                if (_ntmLoaded != value)
                {
                    _ntmLoaded = value;
                    RaisePropertyChanged(nameof(NtmLoaded));
                    RaisePropertyChanged(nameof(NtmTabEnabled));
                    RaisePropertyChanged(nameof(NtmTabHeaderText));
                }
            }
        }

        /// <summary>
        /// Read from the license on every access; Manager_LicenseChanged announces it again when
        /// the license changes.
        /// </summary>
        public String ShipName
        {
            get { return LicenseFactory.Manager.CurrentLicense.ShipName; }
        }

        public bool CatalogContainsEbooks
        {
            // True when any catalog entry has the exact type name "eBook".
            get { return Publications.Any(p => p.Type.Name == "eBook"); }
        }

        /// <summary>
        /// Saving needs at least one publication in the working set, as last computed by
        /// WorkingSet_CollectionChanged.
        /// </summary>
        public bool CanSave()
        {
            return WorkingSetHasItems;
        }

        /// <summary>
        /// Unsubscribes first so no handler reaches the dispatcher or monitor while they are being
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            RemoveEventHandlers();
            RouteCheckDispatcher?.Dispose();
            RouteChangeMonitor?.Dispose();
        }

        private void RemoveEventHandlers()
        {
            WorkingSet.CollectionChanged -= WorkingSet_CollectionChanged;
            LicenseFactory.Manager.LicenseChanged -= Manager_LicenseChanged;
            OrderWindowDataContext.SyncPublicationList -= OrderWindowDataContext_SyncPublicationList;
        }

        /// <summary>
        /// Every subscription added here must also be removed in RemoveEventHandlers, or the static
        /// events keep this model reachable after Dispose.
        /// </summary>
        private void CreateEventHandlers()
        {
            LicenseFactory.Manager.LicenseChanged += Manager_LicenseChanged;
            WorkingSet.CollectionChanged += WorkingSet_CollectionChanged;
            OrderWindowDataContext.SyncPublicationList += OrderWindowDataContext_SyncPublicationList;
        }

        /// <summary>
        /// Publications from the order window are removed as an undoable action, which also clears
        /// the redo stack.
        /// </summary>
        private void OrderWindowDataContext_SyncPublicationList(object sender, List<Publication> e)
        {
            this.RemovePublications(e);
        }

        /// <summary>
        /// ObservableCollection.Add raises CollectionChanged before the hash set is updated, so
        /// code running during that event does not yet see the item in WorkingHashSet.
        /// </summary>
        public void AddToWorkingSet(Publication publication)
        {
            WorkingSet.Add(publication);
            WorkingHashSet.Add(publication);
        }

        public void RemoveFromWorkingSet(Publication publication)
        {
            WorkingSet.Remove(publication);
            WorkingHashSet.Remove(publication);
        }

        #region Menu Commands

        /// <summary>
        /// Each read of these expression-bodied properties builds a new RelayCommand; a binding
        /// keeps the instance it read.
        /// </summary>
        public ICommand OpenEncUpdate => new RelayCommand(OpenEncUpdateWindow, CanExecuteOpenEncUpdateCommand);

        public ICommand MenuOpenOrderWindow => new RelayCommand(OpenOrderWindow, CanExecuteMenuOpenOrderWindow);

        public ICommand ImportRouteFileCommand => new RelayCommand(o =>
                                                                   {
                                                                       RouteFactory routeFactory = new RouteFactory();
                                                                       routeFactory.Controllers.ImportRoute.Import(true);
                                                                   });

        public ICommand OpenShipSettings => new RelayCommand(o =>
                                                             {
                                                                 var shipSettingsWindow = new ShipSettingsWindow();
                                                                 shipSettingsWindow.ShowDialog();
                                                             });

        #endregion Menu Commands

        #region Window Style And State

        /// <summary>
        /// These strings match the names of WPF's WindowState and WindowStyle values, which the
        /// bound window properties carry as text.
        /// </summary>
        private const string WINDOW_STATE_MAXIMIZED = "Maximized";

        private const string WINDOW_STYLE_SINGLE_BORDER_WINDOW = "SingleBorderWindow";

        private const string WINDOW_STYLE_NONE = "None";

        private string _windowStyle = WINDOW_STYLE_SINGLE_BORDER_WINDOW;

        private string _windowState = WINDOW_STATE_MAXIMIZED;

        private bool _isFullScreen;

        /// <summary>
        /// Style and state saved on entering full screen, restored on leaving it.
        /// </summary>
        private string _previousWindowStyle = WINDOW_STYLE_SINGLE_BORDER_WINDOW;

        private string _previousWindowState = WINDOW_STATE_MAXIMIZED;


        public string WindowStyle
        {
            get { return _windowStyle; }
            set
            {
                if (_windowStyle != value)
                {
                    _windowStyle = value;
                    RaisePropertyChanged(nameof(WindowStyle));
                }
            }
        }

        public string WindowState
        {
            get { return _windowState; }
            set
            {
                if (_windowState != value)
                {
                    _windowState = value;
                    RaisePropertyChanged(nameof(WindowState));
                }
            }
        }

        public ICommand ToggleFullScreenCommand => new RelayCommand(o => ToggleFullScreen());

        #endregion Window Style And State

        #region Private Methods

        #region Open Windows

        /// <summary>
        /// Method opens EncUpdateWindow
        /// </summary>
        /// <param name="a">The a.</param>
        private void OpenEncUpdateWindow(object a)
        {
            // Requests an update for the selected ENC publications only, the same filter that sets
            // CanEncUpdate.
            EncUpdateFactory encUpdateFactory = new EncUpdateFactory();
            encUpdateFactory.Controllers.EncUpdateManager.RequestUpdate(new RequestUpdateRequest
                                                                        {
                                                                            Publications =
                                                                                this.WorkingSet
                                                                                    .Where(p => p.IsSelected &&
                                                                                                p.Type.Name == "ENC")
                                                                                    .ToList()
                                                                        });
        }

        /// <summary>
        /// Method validates the conditions for a opening EncUpdateWindow
        /// </summary>
        /// <param name="a">The a.</param>
        /// <returns></returns>
        private bool CanExecuteOpenEncUpdateCommand(object a)
        {
            // Needs both a selected ENC in the working set and a valid license.
            return this.CanEncUpdate && LicenseFactory.Manager.IsLicensed;
        }
        #endregion

        /// <summary>
        /// Entering full screen saves the current style and state, then switches to a borderless
        /// maximized window; leaving restores what was saved, so a normal bordered window comes
        /// back as it was before.
        /// </summary>
        private void ToggleFullScreen()
        {
            if (_isFullScreen)
            {
                // Exit fullscreen
                _isFullScreen = false;
                WindowStyle = _previousWindowStyle;
                WindowState = _previousWindowState;
            }
            else
            {
                // Enter fullscreen
                _isFullScreen = true;
                _previousWindowStyle = WindowStyle;
                _previousWindowState = WindowState;
                WindowStyle = WINDOW_STYLE_NONE;
                WindowState = WINDOW_STATE_MAXIMIZED;
            }
        }

        /// <summary>
        /// Forwards the main window's size change to MainWindowSizeChanged subscribers with the
        /// original args, naming this model as sender.
        /// </summary>
        public void OnMainWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            MainWindowSizeChanged?.Invoke(this, e);
        }

        private void OpenOrderWindow(object a)
        {
            // Unlike the ENC update, the order takes every selected publication, whatever its
            // type.
            SendOrderManagerRequest request = new SendOrderManagerRequest
                                              {
                                                  Publications =
                                                      WorkingSet.Where(p => p.IsSelected)
                                                                .ToList()
                                              };

            OrderFactory orderFactory = new OrderFactory();
            orderFactory.SendOrderManager.Send(request);
        }

        private bool CanExecuteMenuOpenOrderWindow(object a)
        {
            // Needs at least one selected publication and a valid license.
            return this.HasSelectedPublications && LicenseFactory.Manager.IsLicensed;
        }

        #endregion
    }
}
