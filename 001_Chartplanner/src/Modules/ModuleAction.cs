/*
 * Base class for card actions. ExecuteActionAsync runs ExecuteAsync, whose default calls the
 * synchronous Execute, and then raises Refresh. A derived action passes its background task to
 * SetTaskInfo, which moves the Status-change subscription to that task. After that, Refresh fires
 * on each status change, and IsTaskRunning reads the same status to block repeat runs.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;

namespace Chartplanner.Modules
{
    /// <summary>
    /// Base of a module's actions. A derived action overrides Execute (or ExecuteAsync) and, when
    /// its work runs as a background task, hands the task over with SetTaskInfo so the card can
    /// follow it and refresh when it ends.
    /// </summary>
    public abstract class ModuleAction : IModuleAction
    {
        /// <summary>
        /// Null until SetTaskInfo is called; while set, this action is subscribed to its
        /// PropertyChanged.
        /// </summary>
        private ITaskInfo _taskInfo;

        protected ModuleAction(string iconName)
        {
            IconName = iconName;
        }

        public event EventHandler<EventArgs> Refresh;

        public string IconName { get; }

        public virtual bool IsVisible => true;

        public virtual string ToolTip => string.Empty;

        public virtual HealthStatus HealthStatus => HealthStatus.None;

        public virtual ITaskInfo TaskInfo => _taskInfo;

        public virtual bool CanExecute => true;

        public void InvokeRefresh()
        {
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        public async Task ExecuteActionAsync()
        {
            await ExecuteAsync();
            // Runs only after ExecuteAsync completes; if it throws, the exception propagates and
            // no refresh is raised here.
            InvokeRefresh();
        }

        protected virtual void Execute()
        {
        }

        protected virtual Task ExecuteAsync()
        {
            Execute();
            return Task.CompletedTask;
        }

        protected void SetTaskInfo(ITaskInfo taskInfo)
        {
            if (_taskInfo != null)
            {
                // Unsubscribing first stops an earlier task's status changes from still refreshing
                // this action.
                _taskInfo.PropertyChanged -= OnTaskInfoPropertyChanged;
            }

            _taskInfo = taskInfo;
            if (_taskInfo != null)
            {
                _taskInfo.PropertyChanged += OnTaskInfoPropertyChanged;
            }

            // Refreshes even when the task is null, so the card shows that no task is followed.
            InvokeRefresh();
        }

        protected bool IsTaskRunning()
        {
            var status = _taskInfo?.Status;
            // A null task gives a null status, which matches none of the three, so the result is
            // false.
            return status == BackgroundTaskStatus.Running || status == BackgroundTaskStatus.Paused || status == BackgroundTaskStatus.Stopping;
        }

        private void OnTaskInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored, so only status transitions redraw the card.
            if (e.PropertyName == nameof(ITaskInfo.Status))
            {
                InvokeRefresh();
            }
        }
    }
}
