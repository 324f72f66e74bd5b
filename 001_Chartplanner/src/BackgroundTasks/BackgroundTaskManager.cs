/*
 * Starts, tracks and controls background tasks, each identified by an increasing integer id.
 * StartTask registers a task info, a cancellation source and a pause source under the new id, then
 * runs the action on the thread pool. A normal return becomes Ready, OperationCanceledException
 * becomes Cancelled and any other exception becomes Error, each with a log entry. Cancel, pause
 * and resume only change the status and signal the tokens, so the action itself must watch its
 * tokens for them to take effect. After WaitForAllTasksToEnd or CancellAllSystemTasks has run,
 * StartTask refuses new work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Chartplanner.Helper.Net;
using Chartplanner.WpfUtils;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.BackgroundTasks
{
	public interface IBackgroundTaskManager : INotifyPropertyChanged
	{
		ObservableCollection<ITaskInfo> TaskInfo { get; }
		Task WaitForAllTasksToEnd();
		Task WaitForTaskToEnd(int backgroundTaskId);
		void CancellAllSystemTasks();
		ITaskInfo StartTask(string name, bool isSystemTask, Action<CancellationToken, PauseToken, IProgressReader> performAction);
		void CancelTask(int backgroundTaskId);
		void Pause(int backgroundTaskId);
		void PauseToggle(int backgroundTaskId);
		void UnPause(int backgroundTaskId);
		bool WorkInProgress();
		bool IsUserTaskInProgress();
	}

	public class BackgroundTaskManager : ObservableBase, IBackgroundTaskManager
	{
		public ObservableCollection<ITaskInfo> TaskInfo { get; } = new ObservableCollection<ITaskInfo>();

		/// <summary>
		/// The four dictionaries share the task id as key and are filled together in StartTask.
		/// Nothing here removes entries, so finished tasks stay listed.
		/// </summary>
		readonly Dictionary<int, BackgroundTaskInfo> _taskInfoIndex = new Dictionary<int, BackgroundTaskInfo>();
		readonly Dictionary<int, CancellationTokenSource> _cancellationTokens = new Dictionary<int, CancellationTokenSource>();
		readonly Dictionary<int, PauseTokenSource> _pauseTokens = new Dictionary<int, PauseTokenSource>();
		readonly Dictionary<int, Task> _tasks = new Dictionary<int, Task>();

		/// <summary>
		/// Set to false by the two shutdown-style methods below and never set back to true in this
		/// class.
		/// </summary>
		bool newTasksAreAllowed = true;
		int _maxId;

		public Task WaitForAllTasksToEnd()
		{
			newTasksAreAllowed = false;
			// With no tasks this returns a task that has already completed.
			return Task.WhenAll(_tasks.Select(t => t.Value));
		}

		public Task WaitForTaskToEnd(int backgroundTaskId)
		{
			// An unknown id matches nothing and yields a completed task rather than an error.
			return Task.WhenAll(_tasks.Where(t => t.Key == backgroundTaskId).Select(t => t.Value));
		}

		public void CancellAllSystemTasks()
		{
			var logger = new LoggingFactory().Controller.CpLogger;
			logger.Log("CancellAllSystemTasks");
			newTasksAreAllowed = false;
			var tasksToCancel = TaskInfo.Where(t => t.IsSystemTask).ToList();
			tasksToCancel.ForEach(t => CancelTask(t.Id));
			// Blocks the calling thread until every cancelled system task has ended; a system task
			// whose action ignores its token keeps this call waiting.
			Task.WhenAll(tasksToCancel.Select(t => _tasks[t.Id])).Wait();
		}

		public ITaskInfo StartTask(string name, bool isSystemTask, Action<CancellationToken, PauseToken, IProgressReader> action)
		{
			var logger = new LoggingFactory().Controller.CpLogger;
			logger.Log("StartTask: " + name);
			if (!newTasksAreAllowed) throw new Exception("Cannot start new background tasks '" + name + "' right now");

			// Interlocked.Increment makes the first id 1 and keeps ids unique even with concurrent
			// callers.
			var taskId = Interlocked.Increment(ref _maxId);

			var info = new BackgroundTaskInfo(taskId, isSystemTask, name, this);
			_taskInfoIndex.Add(taskId, info);
			TaskInfo.Add(info);

			var cts = new CancellationTokenSource();
			_cancellationTokens.Add(taskId, cts);

			var pts = new PauseTokenSource();
			_pauseTokens.Add(taskId, pts);

			var progressReader = new BackgroundTaskProgressReader(info);
			var task = Task.Run(() =>
			{
				try
				{
					// The info already starts as Running, so this normally raises no change.
					info.Status = BackgroundTaskStatus.Running;

					var basicTaskInfo = GetBasicTaskInfo(info);
					logger.Log("Invoking background task: " + basicTaskInfo);
					// The action receives this task's own tokens and a reader that writes progress
					// straight into this info, from this pool thread.
					action.Invoke(cts.Token, pts.Token, progressReader);

					// This line is also reached after a cancel request if the action returns
					// without throwing, so a Stopping task can end as Ready.
					info.Status = BackgroundTaskStatus.Ready;
					var logMessage = "Background task ready: " + basicTaskInfo;
					if (isSystemTask)
					{
						var history = GetTaskHistory(info);
						// Only system tasks get their history added to the success log.
						logMessage += history;
					}

					logger.Log(logMessage);
				}
				catch (OperationCanceledException)
				{
					// The message is set first so the history records the cancellation before the
					// status becomes final.
					info.ProgressMessage = info.Name + " was cancelled";
					info.Status = BackgroundTaskStatus.Cancelled;
					// Cancelled user tasks are logged with their history; cancelled system tasks
					// are not logged.
					if (!info.IsSystemTask)
					{
						var basicTaskInfo = GetBasicTaskInfo(info);
						var history = GetTaskHistory(info);
						var logMessage = "Background task was cancelled: " + basicTaskInfo + history + Environment.NewLine;
						logger.Log(logMessage);
					}
				}
				catch (Exception e)
				{
					info.Status = BackgroundTaskStatus.Error;
					info.ProgressMessage = "An error occurred";
					info.Exception = e;

					var basicTaskInfo = GetBasicTaskInfo(info);
					var history = GetTaskHistory(info);
					var logMessage = "Background task: " + basicTaskInfo + " in error, reason exception " + e.ExceptionToString() + history + Environment.NewLine;
					logger.Log(logMessage);
				}
			});
			// The task is stored after Task.Run, so it may already be running, or even finished,
			// when it is added.
			_tasks.Add(taskId, task);

			// Listeners such as the overview data context rebuild their task lists on this
			// notification.
			RaisePropertyChanged(nameof(TaskInfo));

			return info;
		}

		public void CancelTask(int backgroundTaskId)
		{
			// An unknown id throws KeyNotFoundException from the dictionary indexer; the same
			// holds for Pause, PauseToggle and UnPause.
			var taskInfo = _taskInfoIndex[backgroundTaskId];

			// Finished tasks are left alone, but a task already in Stopping is signalled again.
			if (taskInfo.Status.IsAnEndStatus()) return;

			new LoggingFactory().Controller.CpLogger.Log($"Cancelling background task: {taskInfo.Id}-{taskInfo.Name}");
			// Stopping is shown until the action throws OperationCanceledException and the status
			// becomes Cancelled.
			taskInfo.Status = BackgroundTaskStatus.Stopping;
			taskInfo.ProgressMessage = taskInfo.Name + " is being cancelled";

			_cancellationTokens[backgroundTaskId].Cancel();
		}

		public void Pause(int backgroundTaskId)
		{
			var taskInfo = _taskInfoIndex[backgroundTaskId];

			if (taskInfo.Status != BackgroundTaskStatus.Running) return;

			new LoggingFactory().Controller.CpLogger.Log($"Pausing background task: {taskInfo.Id}-{taskInfo.Name}");
			taskInfo.Status = BackgroundTaskStatus.Paused;
			// The action only halts if it awaits its PauseToken.
			_pauseTokens[backgroundTaskId].IsPaused = true;
		}

		public void PauseToggle(int backgroundTaskId)
		{
			var taskInfo = _taskInfoIndex[backgroundTaskId];
			var logger = new LoggingFactory().Controller.CpLogger;
			// Statuses other than Running and Paused are ignored.
			switch (taskInfo.Status)
			{
				case BackgroundTaskStatus.Running:
					logger.Log($"Pausing background task: {taskInfo.Id}-{taskInfo.Name}");
					taskInfo.Status = BackgroundTaskStatus.Paused;
					_pauseTokens[backgroundTaskId].IsPaused = true;
					break;

				case BackgroundTaskStatus.Paused:
					logger.Log($"Resuming background task: {taskInfo.Id}-{taskInfo.Name}");
					taskInfo.Status = BackgroundTaskStatus.Running;
					_pauseTokens[backgroundTaskId].IsPaused = false;
					break;
			}
		}

		public void UnPause(int backgroundTaskId)
		{
			var taskInfo = _taskInfoIndex[backgroundTaskId];

			if (taskInfo.Status != BackgroundTaskStatus.Paused) return;

			new LoggingFactory().Controller.CpLogger.Log($"Resuming background task: {taskInfo.Id}-{taskInfo.Name}");
			taskInfo.Status = BackgroundTaskStatus.Running;
			_pauseTokens[backgroundTaskId].IsPaused = false;
		}

		public bool WorkInProgress()
		{
			// IsCompleted is also true for cancelled and faulted tasks; with no tasks the result
			// is false.
			return !_tasks.All(t => t.Value.IsCanceled || t.Value.IsCompleted);
		}

		public bool IsUserTaskInProgress()
		{
			// A task in Stopping still counts as in progress.
			return TaskInfo.Any(t => !t.IsSystemTask && !t.Status.IsAnEndStatus());
		}

		private static string GetBasicTaskInfo(BackgroundTaskInfo info)
		{
			return $"{info.Id}-{info.Name} (system task: {info.IsSystemTask}, start time: {info.StartTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ")})";
		}

		private static string GetTaskHistory(BackgroundTaskInfo info)
		{
			return Environment.NewLine +"--- task history ---" + Environment.NewLine + info.History + Environment.NewLine + "--- end of task history ---";
		}
	}
}
