/*
 * Carries a path string with an event about a provider change.
 */
using System;

namespace Chartplanner.NTM
{
    public class NtmProviderChangedEventArgs : EventArgs
    {
        public string Path { get; set; }
    }
}
