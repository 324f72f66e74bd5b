/*
 * Counts calls to UpdateVisuals in a static counter. A one-second DispatcherTimer, created by
 * Start, resets that counter on every tick.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;

namespace Chartplanner.Mapping.Functions
{
    public class Diagnostics
    {
        internal enum DrawAction
        {
            Suspend,
            Draw
        }

        private DispatcherTimer _fpsTimer;
        /// <summary>
        /// Static, so the count is shared by every Diagnostics instance.
        /// </summary>
        private static int _updatesPS = 0;

        private static void UpdatesFPS(object sender, EventArgs e)
        {
            int currentPS = _updatesPS;
            _updatesPS = 0;
        }

        internal void UpdateVisuals(DrawAction drawAction)
        {
            StackTrace stack = new StackTrace(true);
            StackFrame frame = stack.GetFrame(2);
            _updatesPS++;
        }

        internal void Start()
        {
            // A DispatcherTimer ticks on the dispatcher of the thread that calls Start.
            _fpsTimer = new DispatcherTimer();
            _fpsTimer.Interval = new TimeSpan(0, 0, 0, 1);
            _fpsTimer.IsEnabled = true;
            _fpsTimer.Tick += new EventHandler(UpdatesFPS);
        }
    }
}
