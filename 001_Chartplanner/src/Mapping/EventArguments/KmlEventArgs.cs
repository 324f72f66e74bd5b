/*
 * Event data carrying a single Uri, set once at construction.
 */
using System;

namespace Chartplanner.Mapping.EventArguments
{
    public class KmlEventArgs : EventArgs
    {
        public KmlEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }
}
