/*
 * Declares the contracts for background work. A manager starts a named action and hands it a
 * cancellation token, a pause token and a progress reader. It keeps an observable list of task
 * info with status, progress, history and any exception. Cancel, pause and wait calls find a task
 * by the integer Id of its ITaskInfo.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Chartplanner.BackgroundTasks
{
    public enum BackgroundTaskStatus
    {
        Running,
        Ready,
        Error,
        Cancelled,
        Stopping,
        Paused
    }

    public interface IBackgroundTaskManager : INotifyPropertyChanged
    {
        /// <summary>
        /// The action gets the token, pause token and progress reader, and the returned info
        /// carries the Id the other calls expect.
        /// </summary>
        ITaskInfo StartTask(string name, bool isSystemTask, Action<CancellationToken, PauseToken, IProgressReader> action);
        void CancelTask(int backgroundTaskId);
        void Pause(int backgroundTaskId);
        void UnPause(int backgroundTaskId);
        void PauseToggle(int backgroundTaskId);
        ObservableCollection<ITaskInfo> TaskInfo { get; }

        Task WaitForAllTasksToEnd();
        Task WaitForTaskToEnd(int backgroundTaskId);
        void CancellAllSystemTasks();
        bool WorkInProgress();
        bool IsUserTaskInProgress();
    }

    public interface IProgressReader
    {
        void SetMessage(string message);
        void SetPercentageCompleted(int percentage);
    }

    public interface ITaskInfo : INotifyPropertyChanged
    {
        int Id { get; }
        string Name { get; }
        bool IsSystemTask { get; }
        DateTime StartTimeUtc { get; }
        DateTime? EndTimeUtc { get; }
        BackgroundTaskStatus Status { get; }
        int PercentageCompleted { get; }
        string ProgressMessage { get; }
        string History { get; }
        Exception Exception { get; }

        bool IsPausable { get; }
        bool IsResumable { get; }
        bool IsStoppable { get; }
        bool HasException { get; }
    }
}
