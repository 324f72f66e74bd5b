/*
 * Carries TurnValidator's error text, one line per failing waypoint, or an empty string when there
 * are none.
 */
using System;

namespace Chartplanner.Mapping.EventArguments
{
    public class TurnValidationErrorsChangedEventArgs : EventArgs
    {
        public TurnValidationErrorsChangedEventArgs(string errors)
        {
            Errors = errors;
        }

        public string Errors { get; }
    }
}
