/*
 * One installation step bound to a module action. It carries the texts the wizard shows, plus a
 * Status and a StatusMessage that raise change notifications, and it decides whether the action
 * needs running. It listens to the action's Refresh event to pick up a replaced TaskInfo, moves
 * its PropertyChanged subscription to the new object, and forwards task changes as TaskInfo and
 * TaskInfoExists notifications. Dispose detaches both handlers.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.Modules;
using Chartplanner.WpfUtils;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Chartplanner.Wizards.InstallationWizard
{
    public class WizardStep : ObservableBase, IDisposable
    {
        private readonly IModuleAction _moduleAction;
        private WizardStepStatus _status;
        private string _statusMessage = string.Empty;
        public Type ModuleType { get; }
        /// <summary>
        /// Both read through to the action on each access, so they reflect its current state.
        /// </summary>
        public Type ActionType { get { return _moduleAction.GetType(); } }
        public HealthStatus HealthStatus { get { return _moduleAction.HealthStatus; } }
        /// <summary>
        /// Setting this directly does not move the PropertyChanged subscription; only
        /// UpdateTaskInfoSubscription does that.
        /// </summary>
        public ITaskInfo TaskInfo { get; set; }
        public bool TaskInfoExists { get { return TaskInfo != null; } }
        public bool IsCancellable { get; }
        public WizardStep(Type moduleType, IModuleAction moduleAction, string title, string description, string progressMessage, string skipMessage, bool isCancellable = true)
        {
            _moduleAction = moduleAction;
            ModuleType = moduleType;
            Title = title;
            Description = description;
            ProgressMessage = progressMessage;
            SkipMessage = skipMessage;
            IsCancellable = isCancellable;
            _moduleAction.Refresh += OnModuleActionRefresh;
        }
        private void OnModuleActionRefresh(object sender, EventArgs e)
        {
            UpdateTaskInfoSubscription();
        }
        private void UpdateTaskInfoSubscription()
        {
            var updatedTaskInfo = _moduleAction.TaskInfo;
            // Because the comparison is by reference, a refresh that returns the same object
            // changes nothing, so there is no double subscription or redundant notification.
            if (!ReferenceEquals(TaskInfo, updatedTaskInfo))
            {
                if (TaskInfo != null)
                {
                    TaskInfo.PropertyChanged -= OnTaskInfoPropertyChanged;
                }
                TaskInfo = updatedTaskInfo;
                if (TaskInfo != null)
                {
                    TaskInfo.PropertyChanged += OnTaskInfoPropertyChanged;
                }
                RaisePropertyChanged(nameof(TaskInfo));
                RaisePropertyChanged(nameof(TaskInfoExists));
            }
        }
        private void OnTaskInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the task re-raises TaskInfo, so bindings into the task's
            // members refresh.
            RaisePropertyChanged(nameof(TaskInfo));
            RaisePropertyChanged(nameof(TaskInfoExists));
        }

        public string Title { get; }
        public string Description { get; }
        public string ProgressMessage { get; }
        public string SkipMessage { get; }
        public WizardStepStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }
        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                _statusMessage = value;
                RaisePropertyChanged(nameof(StatusMessage));
            }
        }
        /// <summary>
        /// The step runs only when the action can execute and is not already Healthy; for example,
        /// CanExecute true with HealthStatus Healthy skips the step.
        /// </summary>
        public bool ShouldExecute()
        {
            return (_moduleAction.CanExecute && HealthStatus != HealthStatus.Healthy);
        }
        public async Task ExecuteAsync()
        {
            await _moduleAction.ExecuteActionAsync();
        }
        /// <summary>
        /// Clearing TaskInfo after unsubscribing means a second call has nothing left to detach
        /// from the task.
        /// </summary>
        public void Dispose()
        {
            if (_moduleAction != null)
            {
                _moduleAction.Refresh -= OnModuleActionRefresh;
            }
            if (TaskInfo != null)
            {
                TaskInfo.PropertyChanged -= OnTaskInfoPropertyChanged;
                TaskInfo = null;
            }
        }
    }
}
