/*
 * Gathers the ship, voyage and route figures a passage plan export needs into one read-only
 * object.
 */
using System;
using System.Collections.Generic;

namespace Chartplanner.Manager.PassagePlanning
{
    internal class PassagePlanningExportModel
    {
        public PassagePlanningExportModel(
            Model.IRoute route,
            int? imo,
            string shipName,
            string voyageNumber,
            ICollection<PassagePlanningWaypoint> waypoints)
        {
            Imo = imo;
            ShipName = shipName;
            VoyageNumber = voyageNumber;
            Waypoints = waypoints;
            // ETA, ETD and TotalDistance are copied when the model is built, so later route edits
            // do not reach it. The waypoint collection is kept as the same reference the caller
            // passed.
            Eta = route.ETA;
            Etd = route.ETD;
            TotalDistance = route.TotalDistance;
        }

        public int? Imo { get; }
        public string ShipName { get; }
        public string VoyageNumber { get; }
        public DateTime Etd { get; }
        public DateTime Eta { get; }
        public double TotalDistance { get; }
        public ICollection<PassagePlanningWaypoint> Waypoints { get; }
    }
}
