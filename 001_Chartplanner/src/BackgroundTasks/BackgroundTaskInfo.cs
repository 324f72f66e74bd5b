/*
 * Holds the observable state of one background task for display: its status, percentage, progress
 * text, exception, and a timestamped history built from every change of the progress message. The
 * manager and the progress reader write through internal setters. Each setter raises change
 * notifications for its own property and for the properties derived from it, such as the end time
 * and the pause, resume and stop flags. The commands send user actions back to the manager by task
 * id. ShowProgressMessage opens an error dialog or an information dialog showing the history.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Input;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.WpfUtils;

namespace Chartplanner.BackgroundTasks
{
	/// <summary>
	/// Read-only view of a task for bindings and callers; state changes arrive through the manager
	/// and the progress reader.
	/// </summary>
	public interface ITaskInfo : INotifyPropertyChanged
	{
		int Id { get; }
		string Name { get; }
		bool IsSystemTask { get; }
		DateTime StartTimeUtc { get; }
		BackgroundTaskStatus Status { get; }
		DateTime? EstimatedTimeWhenReady { get; }
		DateTime? EndTimeUtc { get; }
		int PercentageCompleted { get; }
		string ProgressMessage { get; }
		bool IsPausable { get; }
		bool IsResumable { get; }
		bool IsStoppable { get; }
		Exception Exception { get; }
		bool HasException { get; }
		string History { get; }
		ICommand ResumeBackgroundTaskCommand { get; }
		ICommand PauseBackgroundTaskCommand { get; }
		ICommand CancelBackgroundTaskCommand { get; }
		ICommand ShowTaskProgressMessageCommand { get; }
		void ShowProgressMessage();
	}

	/// <summary>
	/// Starts in Running with zero percent, an empty message, and the creation time as its start
	/// time; the manager supplies the id.
	/// </summary>
	public class BackgroundTaskInfo : ObservableBase, ITaskInfo
	{
		public BackgroundTaskInfo(int id, bool isSystemTask, string name, IBackgroundTaskManager backgroundTaskManager)
		{
			Id = id;
			Name = name;
			_backgroundTaskManager = backgroundTaskManager;
			IsSystemTask = isSystemTask;
			_status = BackgroundTaskStatus.Running;
			_percentageCompleted = 0;
			_progressMessage = string.Empty;
			StartTimeUtc = DateTime.UtcNow;
		}

		public string Name { get; }
		public bool IsSystemTask { get; }
		public DateTime StartTimeUtc { get; }

		BackgroundTaskStatus _status;

		public BackgroundTaskStatus Status
		{
			get => _status;
			internal set
			{
				if (value != _status)
				{
					_status = value;
					// The end time is stamped only on a transition into Ready, Error or Cancelled;
					// setting the same status again returns early and keeps the first stamp.
					if (value.IsAnEndStatus())
					{
						_actualEndTimeUtc = DateTime.UtcNow;
					}

					// The three flags below are computed from Status, so they are announced again
					// here to let bound buttons refresh.
					RaisePropertyChanged(nameof(Status));
					RaisePropertyChanged(nameof(IsStoppable));
					RaisePropertyChanged(nameof(IsPausable));
					RaisePropertyChanged(nameof(IsResumable));
				}
			}
		}

		int _percentageCompleted;

		public int PercentageCompleted
		{
			get => _percentageCompleted;
			internal set
			{
				if (value != _percentageCompleted)
				{
					_percentageCompleted = value;
					RaisePropertyChanged(nameof(PercentageCompleted));
					// EndTimeUtc falls back to the estimate, which depends on the percentage, so
					// it is announced again too.
					RaisePropertyChanged(nameof(EndTimeUtc));
				}
			}
		}

		readonly StringBuilder _history = new StringBuilder();
		DateTime _previousHistoryTime;

		/// <summary>
		/// Each entry is the UTC time plus the message; the gap since the previous entry is
		/// appended to the end of the previous line, not to the new one.
		/// </summary>
		private void AddToHistory(string message)
		{
			var time = DateTime.UtcNow;
			_history.Append(TimeSincePreviousHistoryLine(time) + time.ToString("yyyy-MM-ddTHH:mm:ssZ") + " " + message);
			_previousHistoryTime = time;
		}

		private string TimeSincePreviousHistoryLine(DateTime timestamp)
		{
			// A default DateTime means there is no entry yet, so the first entry gets no prefix.
			// Example: "A" at 10:00:00 and then "B" at 10:00:07 yield "…Z A (7 sec)", a line
			// break, then "…Z B". The latest line never carries a duration.
			if (_previousHistoryTime != default(DateTime))
			{
				return $" ({Math.Round((timestamp - _previousHistoryTime).TotalSeconds)} sec){Environment.NewLine}";
			}
			return string.Empty;
		}

		public int Id { get; }

		string _progressMessage;

		public string ProgressMessage
		{
			get => _progressMessage;
			internal set
			{
				if (value != _progressMessage)
				{
					_progressMessage = value;
					// Only a changed message is recorded, so repeating the same text adds no
					// history line.
					AddToHistory(_progressMessage);
					RaisePropertyChanged(nameof(ProgressMessage));
				}
			}
		}

		Exception _exception;

		public Exception Exception
		{
			get => _exception;
			internal set
			{
				if (value != _exception)
				{
					_exception = value;
					RaisePropertyChanged(nameof(Exception));
					RaisePropertyChanged(nameof(HasException));
				}
			}
		}

		public DateTime? EstimatedTimeWhenReady
		{
			get
			{
				// Below 5 percent the projection is skipped, which also avoids dividing by zero.
				if (_percentageCompleted < 5) return null;

				var currentTimeUtc = DateTime.UtcNow;
				// Record the average milliseconds per percent completed
				double averageMillisecondsPerUnit = (currentTimeUtc - StartTimeUtc).TotalMilliseconds / _percentageCompleted;
				// Based on the percentage left, determine the milliseconds remaining
				var millisecondsRemaining = (100 - _percentageCompleted) * averageMillisecondsPerUnit;

				// Example: a task started 60 s ago and now at 20 percent averages 3000 ms per
				// percent. The remaining 80 percent is 240000 ms, so the result is four minutes
				// from now. The value is recomputed on every read.
				return currentTimeUtc.AddMilliseconds(millisecondsRemaining);
			}
		}

		DateTime? _actualEndTimeUtc;

		/// <summary>
		/// Once the task has ended, the recorded end time is used; before that the projection is
		/// used, which is null below 5 percent.
		/// </summary>
		public DateTime? EndTimeUtc => _actualEndTimeUtc ?? EstimatedTimeWhenReady;
		/// <summary>
		/// System tasks can never be paused, resumed or stopped through these flags.
		/// </summary>
		public bool IsPausable => !IsSystemTask && Status == BackgroundTaskStatus.Running;
		public bool IsResumable => !IsSystemTask && Status == BackgroundTaskStatus.Paused;

		public bool IsStoppable
		{
			get
			{
				if (IsSystemTask) return false;

				switch (Status)
				{
					case BackgroundTaskStatus.Running:
					case BackgroundTaskStatus.Paused:
						return true;
					case BackgroundTaskStatus.Ready:
					case BackgroundTaskStatus.Error:
					case BackgroundTaskStatus.Cancelled:
					case BackgroundTaskStatus.Stopping:
						return false;
					default:
						// All six statuses are handled above, so this line is reached only for a
						// value outside the enum.
						throw new ArgumentException(nameof(BackgroundTaskStatus));
				}
			}
		}
		public bool HasException => _exception != null;
		public string History => _history.ToString();

		readonly IBackgroundTaskManager _backgroundTaskManager;
		/// <summary>
		/// Each read builds a new command. The pause command toggles, so it also resumes a paused
		/// task.
		/// </summary>
		public ICommand ResumeBackgroundTaskCommand => new RelayCommand(_ => _backgroundTaskManager.UnPause(Id));
		public ICommand PauseBackgroundTaskCommand => new RelayCommand(_ => _backgroundTaskManager.PauseToggle(Id));
		public ICommand CancelBackgroundTaskCommand => new RelayCommand(_ => _backgroundTaskManager.CancelTask(Id));
		public ICommand ShowTaskProgressMessageCommand => new RelayCommand(_ => ShowProgressMessage());

		public void ShowProgressMessage()
		{
			// With an exception, the error dialog gets the history and the exception. Otherwise an
			// information dialog shows the history, or a placeholder when nothing has been
			// recorded yet.
			if (Exception != null)
			{
				new UserInteractionFactory().Error.Show(History, Exception);
			}
			else
			{
				var requestInfo = new InformUserRequest
				{
					Title = Name + " details",
					Message = string.IsNullOrEmpty(History) ? "No information available yet." : History
				};
				new UserInteractionFactory().InformUser.Inform(requestInfo, null);
			}
		}
	}
}
