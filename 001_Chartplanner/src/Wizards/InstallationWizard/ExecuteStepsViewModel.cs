/*
 * Runs the installation wizard's steps one after another and exposes their progress, cancel state
 * and close state to a WPF view. The constructor builds the step list from the current license.
 * For each step it stores a completion source, which the step action's result events complete
 * through CompleteStep. StartAsync holds off application restarts and calls ExecuteStepsAsync,
 * which starts each step, waits for its completion source or for cancellation, and grades the
 * result in ConcludeStep; afterwards StartAsync waits for user background tasks. CancelWizard
 * signals the shared token source that ExecuteStepsAsync watches between and during steps.
 */
using Chartplanner.Model;
using Chartplanner.Modules;
using Chartplanner.WpfUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Chartplanner.Helper.Net;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UserInteraction;
using System.Windows.Input;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.License;
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Wizards.InstallationWizard
{
    public class ExecuteStepsViewModel : ObservableBase, IDisposable
    {
        private readonly ICpLogger _logger;
        private readonly IMainModel _mainModel;

        /// <summary>
        /// One instance of each is shared by every action built below, rather than one per action.
        /// </summary>
        private readonly DontAskUser _dontAskUser;
        private readonly DontInformUser _dontInformUser;

        /// <summary>
        /// _steps fixes the order of execution. Steps copies the same WizardStep objects into a
        /// bindable collection, so a status change on a step shows through either.
        /// </summary>
        private readonly List<WizardStep> _steps;
        /// <summary>
        /// Holds one completion source per step, keyed by the step object. The action's result
        /// events complete it through CompleteStep, and ExecuteStepsAsync awaits it after starting
        /// the step. The sources are created once, in the constructor, so each can be completed
        /// only once per view model.
        /// </summary>
        private readonly Dictionary<WizardStep, TaskCompletionSource<bool>> _stepCompletionSources = new Dictionary<WizardStep, TaskCompletionSource<bool>>();

        private bool _isExecuting;
        private bool _isCancelling = false;

        private WizardStep _currentStep;
        /// <summary>
        /// Replaced at each StartAsync and cancelled by CancelWizard. ExecuteStepsAsync checks it
        /// before each step and registers on it while waiting for a step's result.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public event EventHandler<EventArgs> CloseRequested;

        public ExecuteStepsViewModel(ICpLogger logger, IMainModel mainModel)
        {
            _logger = logger;
            _mainModel = mainModel;
            _dontAskUser = new DontAskUser();
            _dontInformUser = new DontInformUser();

            _steps = CreateWizardSteps();
            Steps = new ObservableCollection<WizardStep>(_steps);
        }

        public ObservableCollection<WizardStep> Steps { get; }

        /// <summary>
        /// Each read returns a new RelayCommand, so raising PropertyChanged for CancelCommand or
        /// CloseCommand makes bindings fetch a fresh command and query its CanExecute again. The
        /// setters below rely on that.
        /// </summary>
        public ICommand CancelCommand => new RelayCommand(_ => { CancelWizard(); }, _ => CanCancel);
        public ICommand CloseCommand => new RelayCommand(_ => { CloseAssociatedWindow(); }, _ => !IsExecuting);

        /// <summary>
        /// Cancel is allowed only while running and not already cancelling. With no current step,
        /// as between steps, the null falls back to true. Example: IsExecuting true, IsCancelling
        /// false and a current step with IsCancellable false gives false.
        /// </summary>
        public bool CanCancel => IsExecuting && !IsCancelling && (CurrentStep?.IsCancellable ?? true);
        public string CancelButtonContent => IsCancelling ? "Is cancelling" : "Cancel Wizard";

        public string CancelButtonToolTip
        {
            get
            {
                if (!(CurrentStep?.IsCancellable ?? true))
                {
                    return "Can not cancel during this step";
                }
                else
                {
                    return "Cancel current and following steps";
                }
            }
        }

        /// <summary>
        /// True only while ExecuteStepsAsync waits for a cancelled step's background task to end;
        /// meanwhile it disables Cancel and changes the button text.
        /// </summary>
        public bool IsCancelling
        {
            get => _isCancelling;
            set
            {
                _isCancelling = value;

                RaisePropertyChanged(nameof(IsCancelling));
                RaisePropertyChanged(nameof(CanCancel));
                RaisePropertyChanged(nameof(CancelCommand));
                RaisePropertyChanged(nameof(CancelButtonContent));
            }
        }

        /// <summary>
        /// Set true at the start of StartAsync and false once the step loop returns, before user
        /// tasks are awaited. Close is enabled only while this is false.
        /// </summary>
        public bool IsExecuting
        {
            get => _isExecuting;
            set
            {
                _isExecuting = value;

                RaisePropertyChanged(nameof(IsExecuting));
                RaisePropertyChanged(nameof(CanCancel));
                RaisePropertyChanged(nameof(CancelCommand));
                RaisePropertyChanged(nameof(CloseCommand));
            }
        }

        /// <summary>
        /// Set to each step as it starts and reset to null after it, so CanCancel and the tooltip
        /// follow the step running now.
        /// </summary>
        public WizardStep CurrentStep
        {
            get => _currentStep;
            set
            {
                _currentStep = value;

                RaisePropertyChanged(nameof(CurrentStep));
                RaisePropertyChanged(nameof(CanCancel));
                RaisePropertyChanged(nameof(CancelCommand));
                RaisePropertyChanged(nameof(CancelButtonContent));
                RaisePropertyChanged(nameof(CancelButtonToolTip));
            }
        }

        /// <summary>
        /// The order here is the execution order: the software step only when
        /// Program.IsSquirrelAware is set, the database step always, then one step per enabled
        /// license module, with EnpModule adding two. Example: with the flag false and only
        /// EnpModule and DLogModule enabled, the list is database, Enp install, Enp publications,
        /// DLog.
        /// </summary>
        private List<WizardStep> CreateWizardSteps()
        {
            var license = LicenseFactory.Manager.CurrentLicense;
            var steps = new List<WizardStep>();

            if (Program.IsSquirrelAware)
            {
                steps.Add(CreateChartplannerSoftwareStep());
            }

            steps.Add(CreateChartplannerDatabaseStep());

            if (license.AdpModule.IsModuleEnabled)
            {
                steps.Add(CreateAdpStep());
            }

            if (license.EnpModule.IsModuleEnabled)
            {
                steps.Add(CreateEnpStep());
                steps.Add(CreateEnpPublicationsStep());
            }

            if (license.DBookshelfModule.IsModuleEnabled)
            {
                steps.Add(CreateDBookshelfStep());
            }

            if (license.DLogModule.IsModuleEnabled)
            {
                steps.Add(CreateDLogStep());
            }

            if (license.PortProModule.IsModuleEnabled)
            {
                steps.Add(CreatePortProStep());
            }

            if (license.DigitalNtmModule.IsModuleEnabled)
            {
                steps.Add(CreateDNtmStep());
            }

            if (license.AvcsPrimarModule.IsModuleEnabled)
            {
                steps.Add(CreateEncDownloadStep());
            }

            return steps;
        }

        /// <summary>
        /// Every factory below follows the same pattern: build the module action, wrap it in a
        /// WizardStep with its module type and messages, register a completion source, and map the
        /// action's result events onto a step status. Here an up-to-date result maps to Skipped and
        /// an unknown-updates result maps to Error.
        /// </summary>
        private WizardStep CreateChartplannerSoftwareStep()
        {
            var action = new Chartplanner.Modules.Chartplanner.UpdateSoftwareAction(_dontAskUser, _dontInformUser);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.Chartplanner.ChartplannerModule),
                action,
                "CP Software",
                "Chartplanner software",
                "Updating CP software...",
                "CP software was already up to date.", false);

            _stepCompletionSources[step] = new TaskCompletionSource<bool>();

            action.SoftwareUpdatesUnknown += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            action.SoftwareUpToDate += (sender, message) => CompleteStep(step, WizardStepStatus.Skipped, message);
            action.UpdatedSoftware += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);

            return step;
        }

        /// <summary>
        /// Only two events are wired here, so this step ends Completed or Error and never Skipped
        /// through an event.
        /// </summary>
        private WizardStep CreateChartplannerDatabaseStep()
        {
            var action = new Chartplanner.Modules.Chartplanner.UpdateDatabaseAction(_dontAskUser, _mainModel);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.Chartplanner.ChartplannerModule),
                action,
                "CP Database",
                "Chartplanner database",
                "Updating CP database...",
                "CP database was already up to date.", false);

            _stepCompletionSources[step] = new TaskCompletionSource<bool>();
            action.DatabaseUpdated += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);
            action.DatabaseNotUpdated += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            return step;
        }

        /// <summary>
        /// Reuses the shared AdpMonitor.Instance, where the Enp, DBookshelf and DLog steps each
        /// create a new details object.
        /// </summary>
        private WizardStep CreateAdpStep()
        {
            var adpMonitor = Chartplanner.ExternalSoftware.AdpSdkManager.AdpMonitor.Instance;
            var action = new Chartplanner.Modules.Adp.InstallAction(_dontAskUser, _dontInformUser, adpMonitor);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.Adp.AdpModule),
                action,
                "ADP Software",
                "Admiralty Digital Publications software",
                "Installing ADP software...",
                "ADP software was already installed.");
            
            _stepCompletionSources[step] = new TaskCompletionSource<bool>();
            action.InstallationDone += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);
            action.InstallationNotDone += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            return step;
        }

        private WizardStep CreateEnpStep()
        {
            var enpSoftware = new Chartplanner.ExternalSoftware.EnpSoftware.EnpSoftwareDetails();
            var action = new Chartplanner.Modules.Enp.InstallAction(_dontAskUser, _dontInformUser, enpSoftware);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.Enp.EnpModule),
                action,
                "e-NP Software",
                "Electronic Nautical Publications software",
                "Installing e-NP software...",
                "e-NP software was already installed.");

            _stepCompletionSources[step] = new TaskCompletionSource<bool>();
            action.InstallationDone += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);
            action.InstallationNotDone += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            return step;
        }

        private WizardStep CreateEnpPublicationsStep()
        {
            var action = new Chartplanner.Modules.Enp.DownloadPublicationsAction (_dontAskUser, _dontInformUser);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.Enp.EnpModule),
                action,
                "e-NP Data",
                "Electronic Nautical Publications data",
                "Downloading e-NP publications data...",
                "e-NP publications data is alread up to date.");

            _stepCompletionSources[step] = new TaskCompletionSource<bool>();
            action.InstallationDone += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);
            action.InstallationNotDone += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            return step;
        }

        private WizardStep CreateDBookshelfStep()
        {
            var lorlavikSoftware = new Chartplanner.ExternalSoftware.LorlavikSoftware.LorlavikSoftwareDetails();
            var action = new Chartplanner.Modules.DBookshelf.InstallAction(_dontAskUser, _dontInformUser, lorlavikSoftware);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.DBookshelf.DBookshelfModule),
                action,
                "D-Bookshelf Software",
                "Dalmefen Bookshelf software",
                "Installing D-Bookshelf software...",
                "D-Bookshelf software already installed.");

            _stepCompletionSources[step] = new TaskCompletionSource<bool>();
            action.InstallationDone += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);
            action.InstallationNotDone += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            return step;
        }

        private WizardStep CreateDLogStep()
        {
            var dLogSoftware = new Chartplanner.ExternalSoftware.DLogSoftware.DLogSoftwareDetails();
            var action = new Chartplanner.Modules.DLog.InstallAction(_dontAskUser, _dontInformUser, dLogSoftware);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.DLog.DLogModule),
                action,
                "D-Log Software",
                "Dalmefen Log Books software",
                "Installing D-Log software...",
                "D-Log software was already installed.");

            _stepCompletionSources[step] = new TaskCompletionSource<bool>();
            action.InstallationDone += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);
            action.InstallationNotDone += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            return step;
        }

        private WizardStep CreatePortProStep()
        {
            var action = new Chartplanner.Modules.PortPro.InstallAction(_dontAskUser, _dontInformUser);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.PortPro.PortProModule),
                action,
                "Port Pro",
                "Port Pro",
                "Installing Port Pro...",
                "Port Pro was already installed.");

            _stepCompletionSources[step] = new TaskCompletionSource<bool>();
            action.InstallationDone += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);
            action.InstallationNotDone += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            return step;
        }

        private WizardStep CreateDNtmStep()
        {
            var action = new Chartplanner.Modules.DNtm.UpdateDatabaseAction(_dontAskUser);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.DNtm.DNtmModule),
                action,
                "NtM Data",
                "Notices to Mariners data",
                "Updating NtM data...",
                "Ntm data was already up to date.");

            _stepCompletionSources[step] = new TaskCompletionSource<bool>();
            action.UpdateDone += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);
            action.UpdateNotDone += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            return step;
        }

        /// <summary>
        /// Uses the monitor held by EncFactory. Its events are named DownloadDone and
        /// DownloadNotDone but map to the same Completed and Error pair.
        /// </summary>
        private WizardStep CreateEncDownloadStep()
        {
            var encMonitor = Chartplanner.Manager.DatasetDownloaderManager.EncFactory.EncMonitor;
            var action = new Chartplanner.Modules.Enc.DownloadDataSetAction(_dontAskUser, _dontInformUser, encMonitor);
            var step = new WizardStep(
                typeof(Chartplanner.Modules.Enc.EncModule),
                action,
                "ENC Data",
                "Electronic Nautical Charts data",
                "Updating ENC data...",
                "ENC database was already up to date.");

            _stepCompletionSources[step] = new TaskCompletionSource<bool>();
            action.DownloadDone += (sender, message) => CompleteStep(step, WizardStepStatus.Completed, message);
            action.DownloadNotDone += (sender, message) => CompleteStep(step, WizardStepStatus.Error, message);
            return step;
        }

        /// <summary>
        /// Handles every action result event. A step that ExecuteStepsAsync has already marked
        /// Cancelled keeps that status and message, and its completion source is left alone because
        /// the loop has stopped waiting. The module is refreshed in either case. TrySetResult does
        /// not throw if the source is already completed.
        /// </summary>
        private void CompleteStep(WizardStep step, WizardStepStatus status, string message)
        {
            if (_stepCompletionSources.TryGetValue(step, out var completionSource))
            {
                _logger.Log($"Step {step.Title} taken, signaling completion with status {status.GetDisplayName()}");

                if (step.Status != WizardStepStatus.Cancelled)
                {
                    step.Status = status;
                    step.StatusMessage = message;
                    completionSource.TrySetResult(true);
                }
                
                RefreshCorrespondingModule(step);
            }
        }
        
        /// <summary>
        /// Finds the module of the step's module type among those ModulesManager returns, then the
        /// action on it whose type equals step.ActionType, and asks that action to refresh.
        /// </summary>
        private void RefreshCorrespondingModule(WizardStep step)
        {
            // Every step names a module that ModulesManager serves, so a module is found.
            var module = ModulesManager.GetModules(_mainModel).Where(x => x.GetType() == step.ModuleType).FirstOrDefault();
            var moduleAction = module.Actions.Where(x => x.GetType() == step.ActionType).FirstOrDefault();
            moduleAction?.InvokeRefresh();
        }

        /// <summary>
        /// Restart postponement begins before anything runs and ends in finally, so it is released
        /// on success, on cancellation and on failure alike. A new token source is created first so
        /// that an earlier cancellation does not stop this run.
        /// </summary>
        public async Task StartAsync()
        {
            try
            {
                _cancellationTokenSource = new CancellationTokenSource();

                RestartManager.Instance.BeginPostponeRestart();

                IsExecuting = true;
                _logger.Log("Executing steps");

                // Exceptions inside a step are caught per step, so only failures outside a step's
                // try reach the catches below.
                await ExecuteStepsAsync();

                _logger.Log("Finished executing steps");

                IsExecuting = false;

                // Wait for tasks which are executed by the user to be finished before the restart of the application
                await WaitForUserTasksToFinish();

                _logger.Log($"Installation wizard completed successfully");
            }
            catch(OperationCanceledException)
            {
                _logger.Log($"Installation wizard was cancelled");
            }
            catch (Exception ex)
            {
                _logger.Log($"Installation wizard failed: {ex.ExceptionToString()}");
            }
            finally
            {
                _logger.Log($"Finishing installation wizard execution");
                RestartManager.Instance.EndPostponeRestart();
            }
        }

        /// <summary>
        /// Runs the steps strictly in list order, one at a time. The token is checked before each
        /// step, so a cancel between steps stops before the next one starts. A cancel while a step
        /// is awaited marks that step Cancelled, cancels its background task and ends the loop. A
        /// step whose ShouldExecute returns false is marked Skipped without running.
        /// </summary>
        private async Task ExecuteStepsAsync()
        {
            for(var i = 0; i < _steps.Count; i++)
            {
                if(_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    break;
                }

                var step = _steps[i];
                CurrentStep = step;

                try
                {
                    _logger.Log($"Executing step {step.Title}...");

                    if (step.ShouldExecute())
                    {
                        step.Status = WizardStepStatus.InProgress;
                        step.StatusMessage = step.ProgressMessage;

                        // ExecuteAsync returning does not mean the step is done: the result
                        // arrives later through the action's events and the completion source.
                        await step.ExecuteAsync();

                        if (_stepCompletionSources.TryGetValue(step, out var completionSource))
                        {
                            // A second source, completed by the token, lets Task.WhenAny race the
                            // step's result against cancellation. If the token is already
                            // cancelled, Register runs the callback at once.
                            var cancellationTcs = new TaskCompletionSource<bool>();
                            _cancellationTokenSource.Token.Register(() => cancellationTcs.SetResult(true));

                            if (await Task.WhenAny(completionSource.Task, cancellationTcs.Task) == cancellationTcs.Task)
                            {
                                _logger.Log($"Step {step.Title} was cancelled during execution");

                                step.Status = WizardStepStatus.Cancelled;
                                step.StatusMessage = "Cancelled";

                                // The step's background task is cancelled by its TaskInfo id.
                                // IsCancelling stays true until that task ends, so the user cannot
                                // cancel again in the meantime.
                                var backgroundTaskManager = new BackgroundTaskManagerFactory().BackgroundTaskManager;
                                var taskId = step.TaskInfo.Id;
                                backgroundTaskManager.CancelTask(taskId);
                                IsCancelling = true;
                                await backgroundTaskManager.WaitForTaskToEnd(taskId);
                                IsCancelling = false;

                                break;
                            }

                            await completionSource.Task.ConfigureAwait(false);
                            _logger.Log($"Step {step.Title} step awaited");
                        }

                        ConcludeStep(step);
                    }
                    else
                    {
                        _logger.Log($"Step {step.Title} was skipped");
                        step.Status = WizardStepStatus.Skipped;
                        step.StatusMessage = step.SkipMessage;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Log($"Step {step.Title} has failed unexpectedly: {ex.ExceptionToString()}");
                    step.Status = WizardStepStatus.Error;
                }
                finally
                {
                    // Runs after every step, including on break, so CanCancel falls back to the
                    // null case between steps.
                    CurrentStep = null;
                }
            }
        }

        /// <summary>
        /// Grades a step once its completion source has fired. Error keeps the action's message,
        /// and Skipped replaces it with the step's skip message. Completed is downgraded to Error
        /// when HealthStatus is not Healthy, except for the step whose title equals the literal
        /// below, which stays Completed. Any other status is left unchanged.
        /// </summary>
        private void ConcludeStep(WizardStep step)
        {
            if(step.Status == WizardStepStatus.Error)
            {
                _logger.Log($"Step {step.Title} has failed");
            }
            else if (step.Status == WizardStepStatus.Skipped)
            {
                _logger.Log($"Step {step.Title} was skipped");
                step.StatusMessage = step.SkipMessage;
            }
            else if (step.Status == WizardStepStatus.Completed)
            {
                _logger.Log($"Step {step.Title} was completed");

                if (step.HealthStatus != HealthStatus.Healthy)
                {
                    _logger.Log($"Step {step.Title} health status is not 'Healthy'");
                    
                    // This is an exact string comparison, so changing that step's title in
                    // CreateAdpStep changes this outcome.
                    if(step.Title != "ADP Software")
                    {
                        step.Status = WizardStepStatus.Error;
                    }
                }
            }
        }

        /// <summary>
        /// Takes a snapshot of non-system tasks not yet in an end status and awaits them one at a
        /// time; tasks started after the snapshot are not waited for. It runs after IsExecuting is
        /// cleared, while restarts are still postponed.
        /// </summary>
        private async Task WaitForUserTasksToFinish()
        {
            var backgroundTaskManager = new BackgroundTaskManagerFactory().BackgroundTaskManager;
            if (backgroundTaskManager.IsUserTaskInProgress())
            {
                // It is possible that at this point we have multiple user tasks (we cannot lock the modules) because multiple things happen at once.
                var tasks = backgroundTaskManager.TaskInfo.Where(x => !x.IsSystemTask && !x.Status.IsAnEndStatus()).ToList();
                foreach (var task in tasks)
                {
                    _logger.Log($"Waiting for task to end: {task.Name}");
                    await backgroundTaskManager.WaitForTaskToEnd(task.Id);
                    _logger.Log($"Awaited task: {task.Name}");
                }
            }
        }

        /// <summary>
        /// Only signals the token; ExecuteStepsAsync does the actual stopping. The command bound to
        /// this is disabled while CanCancel is false.
        /// </summary>
        private void CancelWizard()
        {
            _logger.Log($"Installation wizard cancellation requested");
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Disposes the token source and every step in the list, not only those that ran.
        /// </summary>
        public void Dispose()
        {
            _cancellationTokenSource?.Dispose();
            foreach (var step in _steps)
            {
                step.Dispose();
            }
        }
    }
}
