/*
 * Event data holding a single Publication object, set in the constructor and read-only afterwards.
 */
using Chartplanner.Model;
using System;

namespace Chartplanner.Mapping.EventArguments
{
    public class PublicationEventArgs : EventArgs
    {
        public PublicationEventArgs(Publication publication)
        {
            Publication = publication;
        }

        public Publication Publication { get; }
    }
}
