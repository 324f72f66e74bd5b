/*
 * Holds flags for suspending route changes and visual updates and for remembering route changes
 * made meanwhile, plus events for starting and resuming suspension; visual updates are required by
 * default.
 */
using System;

namespace Chartplanner.Mapping.Data
{
    class SuspensionManager
    {
        // Properties
        public bool RouteChangesAreSuspended { get; set; }
        public bool RequireVisualUpdates { get; set; } = true;
        public bool RequireUpdateHightLightsAndToolTips { get; set; } = true;
        public bool RouteChangedWhileSuspended { get; set; }

        // Events
        public event EventHandler ResumeVisualActions;
        public event EventHandler StartSuspendingVisualActions;
    }
}
