/*
 * Decides whether a pending restart is carried out, keeping a required flag and a postponed flag
 * and handing the actual restart to an injected strategy. Callers mark a restart as required, may
 * wrap work in BeginPostponeRestart and EndPostponeRestart, and call RestartIfRequired; ending a
 * postponement rechecks at once.
 */
using System;
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.ApplicationManager.Restart;

namespace Chartplanner.Manager.ApplicationManager
{
    public class RestartManager
    {
        /// <summary>
        /// Shared default instance that restarts with the cleanup strategy.
        /// </summary>
        public static RestartManager Instance = new RestartManager(new RestartWithCleanup());

        readonly IRestartStrategy _restartStrategy;
        public bool IsRestartRequired { get { return _isRestartRequired; } }
        /// <summary>
        /// Both flags are static, so every RestartManager instance, whatever its strategy, reads
        /// and changes the same state.
        /// </summary>
        static bool _isRestartRequired = false;
        static bool _isRestartPostponed = false;

        public RestartManager(IRestartStrategy strategy)
        {
            if (strategy == null)
            {
                throw new ArgumentNullException("IRestartStrategy");
            }

            _restartStrategy = strategy;
        }

        public void RestartIfRequired()
        {
            new LoggingFactory().Controller.CpLogger.Log(
                $"RestartIfRequired: restartRequired={_isRestartRequired}");
            // Postponement is checked before the required flag, so a required restart stays
            // pending, not lost, until EndPostponeRestart.
            if (_isRestartPostponed)
            {
                new LoggingFactory().Controller.CpLogger.Log("Postponing restart");
                return;
            }

            if (!_isRestartRequired)
            {
                return;
            }

            _restartStrategy.Restart();
        }

        public void SetRestartRequired(string information)
        {
            new LoggingFactory().Controller.CpLogger.Log("SetRestartRequired: information=" + information);
            _isRestartRequired = true;
        }

        public void CancelRestart()
        {
            new LoggingFactory().Controller.CpLogger.Log(
                $"CancelRestart: restartRequired was {_isRestartRequired}");
            _isRestartRequired = false;
        }

        /// <summary>
        /// A single flag, not a count: one EndPostponeRestart ends the postponement however many
        /// Begin calls came before it.
        /// </summary>
        public void BeginPostponeRestart()
        {
            _isRestartPostponed = true;
        }

        public void EndPostponeRestart()
        {
            _isRestartPostponed = false;
            RestartIfRequired();
        }
    }
}
