using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Chartplanner.Rtz.Common.Exceptions;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.Common
{
    /// <summary>
    /// Helper class for RTZ file validation operations.
    /// </summary>
    public static class RtzValidationHelper
    {
        /// <summary>
        /// Validates schedule elements for common issues like invalid wind directions.
        /// </summary>
        /// <param name="scheduleElements">The schedule elements to validate.</param>
        /// <exception cref="RtzValidationException">Thrown when schedule elements have invalid values.</exception>
        public static void ValidateScheduleElements(List<IScheduleElement> scheduleElements)
        {
            // A null list is treated as nothing to check rather than as an error.
            if (scheduleElements == null)
                return;

            foreach (var element in scheduleElements)
            {
                ValidateScheduleElement(element);
            }
        }

        /// <summary>
        /// Validates a single schedule element for common issues.
        /// </summary>
        /// <param name="element">The schedule element to validate.</param>
        /// <exception cref="RtzValidationException">Thrown when schedule element has invalid values.</exception>
        public static void ValidateScheduleElement(IScheduleElement element)
        {
            // Both 0 and 360 are accepted, so the checks below allow 361 distinct whole degrees.
            const int MAX_DEGREES = 360;

            // Null elements are skipped, matching how the list check skips null entries.
            if (element == null)
                return;

            // Validate wind direction (should be 0-360)
            if (element.WindDirection.HasValue && 
                (element.WindDirection < 0 || element.WindDirection > MAX_DEGREES))
            {
                // The first failing field stops the checks, so an element with several bad values
                // reports only one.
                throw new RtzValidationException(
                    $"Invalid wind direction: {element.WindDirection.Value.ToString(CultureInfo.InvariantCulture)}. Must be between 0 and 360.");
            }

            // Validate wind speed (should be non-negative)
            if (element.WindSpeed.HasValue && element.WindSpeed < 0)
            {
                throw new RtzValidationException(
                    $"Invalid wind speed: {element.WindSpeed.Value.ToString(CultureInfo.InvariantCulture)}. Must be non-negative.");
            }

            // Validate current speed (should be non-negative)
            if (element.CurrentSpeed.HasValue && element.CurrentSpeed < 0)
            {
                throw new RtzValidationException(
                    $"Invalid current speed: {element.CurrentSpeed.Value.ToString(CultureInfo.InvariantCulture)}. Must be non-negative.");
            }

            // Validate current direction (should be 0-360)
            if (element.CurrentDirection.HasValue && 
                (element.CurrentDirection < 0 || element.CurrentDirection > MAX_DEGREES))
            {
                throw new RtzValidationException(
                    $"Invalid current direction: {element.CurrentDirection.Value.ToString(CultureInfo.InvariantCulture)}. Must be between 0 and 360.");
            }

            // Validate timing logic: ETD should not be before ETA
            if (element.ETA.HasValue && element.ETD.HasValue)
            {
                // Equal arrival and departure times are allowed; only a departure strictly earlier
                // than arrival fails.
                if (element.ETD.Value < element.ETA.Value)
                {
                    // Times are formatted with a literal Z, so the message shows the stored value
                    // unconverted whatever its Kind.
                    throw new RtzValidationException(
                        $"Invalid schedule element for waypoint {element.WaypointId}: " +
                        $"departure time ({element.ETD.Value:yyyy-MM-ddTHH:mm:ssZ}) cannot be before arrival time ({element.ETA.Value:yyyy-MM-ddTHH:mm:ssZ}).");
                }
            }
        }

        /// <summary>
        /// Validates that waypoint IDs within a route are unique.
        /// </summary>
        /// <param name="waypoints">The waypoints to validate.</param>
        /// <exception cref="RtzValidationException">Thrown when duplicate waypoint IDs are found.</exception>
        public static void ValidateWaypointIds(List<IWaypoint> waypoints)
        {
            if (waypoints == null)
                return;

            // Check for duplicate IDs
            int[] duplicateIds = [.. waypoints.Select(w => (int)w.Id).GroupBy(id => id).Where(g => g.Count() > 1).Select(g => g.Key)];

            if (duplicateIds.Length > 0)
            {
                // All duplicate ids are reported together, each once, unlike the schedule checks,
                // which stop at the first bad element.
                throw new RtzValidationException(
                    $"Duplicate waypoint IDs found: {string.Join(", ", duplicateIds)}");
            }
        }

        /// <summary>
        /// Validates RouteInfo for logical consistency.
        /// </summary>
        /// <param name="routeInfo">The route info to validate.</param>
        /// <exception cref="RtzValidationException">Thrown when RouteInfo has invalid values.</exception>
        public static void ValidateRouteInfo(IRouteInfo routeInfo)
        {
            if (routeInfo == null)
                return;

            // Validate validity period logic: start should be before stop
            if (routeInfo.ValidityPeriodStart.HasValue && routeInfo.ValidityPeriodStop.HasValue)
            {
                // Unlike ETA/ETD, equal start and stop times are rejected here; the period must
                // have positive length.
                if (routeInfo.ValidityPeriodStart.Value >= routeInfo.ValidityPeriodStop.Value)
                {
                    throw new RtzValidationException(
                        $"Invalid validity period: start time ({routeInfo.ValidityPeriodStart.Value:yyyy-MM-ddTHH:mm:ssZ}) " +
                        $"must be before stop time ({routeInfo.ValidityPeriodStop.Value:yyyy-MM-ddTHH:mm:ssZ}).");
                }
            }
        }

        /// <summary>
        /// Validates schedule elements reference valid waypoint IDs.
        /// </summary>
        /// <param name="scheduleElements">The schedule elements to validate.</param>
        /// <param name="waypoints">The available waypoints.</param>
        /// <exception cref="RtzValidationException">Thrown when schedule elements reference non-existent waypoints.</exception>
        public static void ValidateScheduleElementWaypointIds(List<IScheduleElement> scheduleElements, List<IWaypoint> waypoints)
        {
            // If either list is null nothing is checked; an empty waypoint list makes every
            // non-null element fail.
            if (scheduleElements == null || waypoints == null)
                return;

            // A set gives constant-time lookup per element and collapses duplicate ids in the
            // listed alternatives.
            var waypointIds = new HashSet<uint>(waypoints.Select(w => w.Id));

            foreach (var element in scheduleElements)
            {
                if (element != null && !waypointIds.Contains(element.WaypointId))
                {
                    throw new RtzValidationException(
                        $"Schedule element references non-existent waypoint ID: {element.WaypointId}. " +
                        $"Available waypoint IDs: {string.Join(", ", waypointIds.OrderBy(id => id))}.");
                }
            }
        }
    }
}
