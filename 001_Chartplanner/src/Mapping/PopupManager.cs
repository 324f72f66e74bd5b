/*
 * Shows, swaps and closes one shared temporary popup in response to MappingEventManager events,
 * and opens the modal waypoint edit window. The constructor subscribes to three events.
 * UpdateToolTip picks a tooltip control by the hit visual's type and the current selection mode.
 * CloseTempPopup closes the popup, using a delayed close for the KML tooltip.
 * ShowWaypointEditWindow closes the popup before the dialog opens. Each tooltip control is created
 * lazily once and then reused as the popup's child.
 */
using System;
using System.Windows;

using ChartplannerMapping;
using ChartplannerMapping.Visuals;

using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Mapping.SelectionModes;
using Chartplanner.Mapping.Windows;

namespace Chartplanner.Mapping
{
    /// <summary>
    /// Class for managing popups.
    /// </summary>
    internal class PopupManager
    {
        /// <summary>
        /// Tooltip controls are created on first Value access and then reused, so OnCloseTempPopup
        /// can recognise the shown tooltip by reference.
        /// </summary>
        private readonly Lazy<ChartplannerMapping.Tooltips.RouteModeTooltip> _routeModeTooltip =
            new Lazy<ChartplannerMapping.Tooltips.RouteModeTooltip>();

        private readonly Lazy<ChartplannerMapping.Tooltips.LegTooltip> _legTooltip =
            new Lazy<ChartplannerMapping.Tooltips.LegTooltip>();

        private readonly Lazy<ChartplannerMapping.Tooltips.WaypointTooltip> _waypointTooltip =
            new Lazy<ChartplannerMapping.Tooltips.WaypointTooltip>();

        private readonly Lazy<ChartplannerMapping.Tooltips.KmlTooltip> _kmlTooltip =
            new Lazy<ChartplannerMapping.Tooltips.KmlTooltip>();

        private readonly MappingEventManager _mappingEventManager;
        private readonly SelectionModeController _selectionModeController;
        private readonly LegsManager _legsManager;

        /// <summary>
        /// Construct a new <see cref="PopupManager"/>.
        /// </summary>
        /// <param name="mappingControl">The <see cref="ChartplannerMapping.MappingControl"/> that has a tooltip.</param>
        /// <param name="mappingEventManager">The <see cref="Mapping.Data.MappingEventManager"/>.</param>
        /// <param name="selectionModeController">The <see cref="SelectionModeController"/>.</param>
        /// <param name="legsManager">The <see cref="LegsManager"/>.</param>
        public PopupManager(
            MappingControl mappingControl,
            MappingEventManager mappingEventManager,
            SelectionModeController selectionModeController,
            LegsManager legsManager)
        {
            // The 500 millisecond span is handed to MappingPopup together with the control the
            // popup belongs to.
            TempPopup = new MappingPopup(mappingControl, TimeSpan.FromMilliseconds(500));

            _mappingEventManager = mappingEventManager;
            _selectionModeController = selectionModeController;
            _legsManager = legsManager;

            _mappingEventManager.ShowWaypointEditWindow += OnShowWaypointEditWindow;
            _mappingEventManager.CloseTempPopup += OnCloseTempPopup;
            _mappingEventManager.UpdateToolTip += OnUpdateToolTip;
        }

        /// <summary>
        /// Gets the temporary <see cref="MappingPopup"/>.
        /// </summary>
        public MappingPopup TempPopup { get; }

        #region Event Handlers

        private void OnShowWaypointEditWindow(object sender, ShowWaypointEditWindowEventArgs e)
        {
            // Closed first so the temporary popup does not stay open behind the modal window.
            TempPopup.Close();

            var window = new WaypointWindow(e.WaypointVisual.Waypoint, e.MainModel.Route, _legsManager, _mappingEventManager);
            // ShowDialog blocks this handler until the window is closed.
            window.ShowDialog();

        }

        private void OnCloseTempPopup(object sender, EventArgs e)
        {
            // Nothing to do when no popup is showing.
            if (!TempPopup.IsOpen)
            {
                return;
            }

            // Reading Value creates the KML tooltip if it does not exist yet. A new instance
            // cannot be the current child, so the else branch then closes the popup at once.
            if (ReferenceEquals(TempPopup.Child, _kmlTooltip.Value))
            {
                // The KML tooltip is closed through the popup's timer instead of at once, unlike
                // the other tooltips.
                TempPopup.StartCloseTimer();
            }
            else
            {
                TempPopup.Close();
            }
        }

        private void OnUpdateToolTip(object sender, UpdateToolTipEventArgs e)
        {
            if (e.LastHitMappingVisual is WaypointVisual)
            {
                // In point selection mode, waypoints and legs share the route mode tooltip, which
                // gets no DataContext. In route selection mode the visual becomes the tooltip's
                // DataContext before it is shown. Any other mode leaves the popup as it is.
                if (_selectionModeController.SelectionMode is PointSelectionMode)
                {
                    TempPopup.Child = _routeModeTooltip.Value;
                    TempPopup.Open();
                }
                else if (_selectionModeController.SelectionMode is RouteSelectionMode)
                {
                    _waypointTooltip.Value.DataContext = e.LastHitMappingVisual;
                    TempPopup.Child = _waypointTooltip.Value;
                    TempPopup.Open();
                }
            }
            else if (e.LastHitMappingVisual is LegVisual)
            {
                if (_selectionModeController.SelectionMode is PointSelectionMode)
                {
                    TempPopup.Child = _routeModeTooltip.Value;
                    TempPopup.Open();
                }
                else if (_selectionModeController.SelectionMode is RouteSelectionMode)
                {
                    _legTooltip.Value.DataContext = e.LastHitMappingVisual;
                    TempPopup.Child = _legTooltip.Value;
                    TempPopup.Open();
                }
            }
            else if (e.LastHitMappingVisual is KmlPlacemarkVisual)
            {
                // KML placemarks get their tooltip in every selection mode. Visuals of any other
                // type change nothing.
                _kmlTooltip.Value.DataContext = e.LastHitMappingVisual;
                TempPopup.Child = _kmlTooltip.Value;
                TempPopup.Open();
            }
        }

        #endregion
    }
}
