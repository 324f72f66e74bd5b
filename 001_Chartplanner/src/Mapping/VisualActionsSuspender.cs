using System;

namespace Chartplanner.Mapping
{
    /// <summary>
    /// Class for suspending visual actions.
    /// </summary>
    internal class VisualActionsSuspender : IDisposable
    {
        private bool _isDisposed;
        /// <summary>
        /// Static, so nested or overlapping suspenders from anywhere in the map share one count.
        /// </summary>
        private static int _suspendVisualActionsCount;

        /// <summary>
        /// Occurs when visual actions are resumed.
        /// </summary>
        public static event EventHandler ResumeVisualActions;

        /// <summary>
        /// Occurs when visual actions are suspended.
        /// </summary>
        public static event EventHandler SuspendVisualActions;

        #region Public Properties

        /// <summary>
        /// Gets whether the visual actions are suspended.
        /// </summary>
        public static bool VisualActionsSuspended => _suspendVisualActionsCount > 0;

        #endregion

        /// <summary>
        /// Construct a new <see cref="VisualActionsSuspender"/>.
        /// </summary>
        public VisualActionsSuspender()
        {
            StartSuspendingVisualActions();
        }

        /// <summary>
        /// Dispose the <see cref="VisualActionsSuspender"/>.
        /// </summary>
        public void Dispose()
        {
            // Guards against double disposal, which would decrement the shared count twice.
            if (_isDisposed)
            {
                return;
            }

            StopSuspensionVisualActions();

            _isDisposed = true;
        }

        private static void StartSuspendingVisualActions()
        {
            // Checked before incrementing so the event fires only on the change from 0 to 1.
            if (!VisualActionsSuspended)
            {
                SuspendVisualActions?.Invoke(null, EventArgs.Empty);
            }

            _suspendVisualActionsCount++;
        }

        private static void StopSuspensionVisualActions()
        {
            // Decrements before checking so Resume fires only on the change from 1 to 0.
            _suspendVisualActionsCount--;

            if (!VisualActionsSuspended)
            {
                ResumeVisualActions?.Invoke(null, EventArgs.Empty);
            }
        }
    }
}
