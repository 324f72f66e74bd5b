/*
 * Flags which selection-mode kinds a switch touched: each flag is true when either the previous or
 * the new mode is of that type, so leaving a mode counts as much as entering it. Going from
 * AreaSelectionMode to PointSelectionMode sets the area and point flags and leaves the other two
 * false. Area to area still sets the area flag. A null mode matches no type test.
 */
using Chartplanner.Mapping.SelectionModes;
using System;

namespace Chartplanner.Mapping.EventArguments
{
    internal class SelectionModeChangedEventArgs : EventArgs
    {
        public SelectionModeChangedEventArgs(ISelectionMode selectionMode, ISelectionMode previousSelectionMode)
        {
            if (previousSelectionMode is AreaSelectionMode || selectionMode is AreaSelectionMode)
            {
                HasAreaSelectionModeChanged = true;
            }

            if (previousSelectionMode is RouteSelectionMode || selectionMode is RouteSelectionMode)
            {
                HasRouteSelectionModeChanged = true;
            }

            if (previousSelectionMode is PointSelectionMode || selectionMode is PointSelectionMode)
            {
                HasPointSelectionModeChanged = true;
            }

            if (previousSelectionMode is EncViewerPickReportSelectionMode || selectionMode is EncViewerPickReportSelectionMode)
            {
                HasEncViewerPickReportSelectionModeChanged = true;
            }
        }

        public bool HasAreaSelectionModeChanged { get; }

        public bool HasRouteSelectionModeChanged { get; }

        public bool HasPointSelectionModeChanged { get; }

        public bool HasEncViewerPickReportSelectionModeChanged { get; }
    }
}
