/*
 * Route header data: name, author, status, validity window, vessel identity, loading and limits,
 * optimisation method and change history, mostly nullable so absent values stay unset.
 */
using System;

namespace Chartplanner.Rtz.Common.Models
{
    public interface IRouteInfo
    {
        string RouteName { get; set; }
        string RouteAuthor { get; set; }
        string RouteStatus { get; set; }
        /// <summary>
        /// The start and stop values bound the period in which the route is valid, and either one
        /// may be null.
        /// </summary>
        DateTime? ValidityPeriodStart { get; set; }
        DateTime? ValidityPeriodStop { get; set; }
        string VesselName { get; set; }
        /// <summary>
        /// MMSI and IMO are unsigned ints, so negative identifiers cannot be stored.
        /// </summary>
        uint? VesselMMSI { get; set; }
        uint? VesselIMO { get; set; }
        string VesselVoyage { get; set; }
        uint? VesselDisplacement { get; set; }
        uint? VesselCargo { get; set; }
        decimal? VesselGM { get; set; }
        string OptimisationMethod { get; set; }
        uint? VesselMaxRoll { get; set; }
        decimal? VesselMaxWave { get; set; }
        decimal? VesselMaxWind { get; set; }
        decimal? VesselSpeedMax { get; set; }
        decimal? VesselServiceMin { get; set; }
        decimal? VesselServiceMax { get; set; }
        string RouteChangesHistory { get; set; }
        IExtensions Extensions { get; set; }
    }
}
