using System.Collections.Generic;
using Chartplanner.Model;
using System;

namespace ChartplannerMapping
{
    /// <summary>
    /// Contract for the map control that draws the route and the publications on it.
    /// </summary>
    interface IMappingControl
    {
        /// <summary>
        /// A HashSet of publications hit by the drawn route.
        /// </summary>
        HashSet<Publication> PublicationHitList { get; }

        /// <summary>
        /// While true, the map does not act on route changes.
        /// </summary>
        bool RouteChangesAreSuspended { get; set; }

        /// <summary>
        /// Unloads a KML overlay given by its URI.
        /// </summary>
        void InvokeUnLoadKml(Uri uri);

        /// <summary>
        /// Clears the attention state from publications.
        /// </summary>
        void RemoveAttention();

        void InvokeSelectFromRoute();

        /// <summary>
        /// Marks one publication as needing attention.
        /// </summary>
        void AddAttention(Publication publication);

        /// <summary>
        /// Loads a KML overlay from a URI.
        /// </summary>
        void InvokeLoadKml(Uri uri);
    }
}
