using System;
using System.Collections.ObjectModel;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Model
{
    /// <summary>
    /// The Route interface.
    /// </summary>
    public interface IRoute
    {
        /// <summary>
        /// Gets eta.
        /// </summary>
        /// <value>
        /// The eta.
        /// </value>
        DateTime ETA { get; }

        /// <summary>
        /// Gets or sets etd.
        /// </summary>
        /// <value>
        /// The etd.
        /// </value>
        DateTime ETD { get; set; }

        /// <summary>
        /// Gets the legs.
        /// </summary>
        /// <value>
        /// The legs.
        /// </value>
        ReadOnlyObservableCollection<ILeg> Legs { get; }

        /// <summary>
        /// Gets total distance.
        /// </summary>
        /// <value>
        /// The total distance.
        /// </value>
        double TotalDistance { get; }

        /// <summary>
        /// Gets total time.
        /// </summary>
        /// <value>
        /// The total time.
        /// </value>
        TimeSpan TotalTime { get; }

        /// <summary>
        /// Gets the waypoints.
        /// </summary>
        /// <value>
        /// The waypoints.
        /// </value>
        ObservableCollection<IWaypoint> Waypoints { get; }

        /// <summary>
        /// Gets or sets the imported rtz route.
        /// </summary>
        /// <value>
        /// The imported rtz route.
        /// </value>
        IRtzRoute ImportedRtzRoute { get; set; }
    }
}
