/*
 * Backs the task overview window. It reads the shared task manager and exposes a newest-first copy
 * of its task list, with system tasks hidden unless ShouldDisplaySystemTasks is set. Any
 * PropertyChanged from the manager, or a change of that flag, announces BackgroundTasks again so
 * the view reads it again. DoClose must be called when the window closes; otherwise the
 * subscription made in the constructor keeps this object reachable from the static manager.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Chartplanner.WpfUtils;

namespace Chartplanner.BackgroundTasks
{
	public class TaskManagerOverviewDataContext : ObservableBase
	{
		private readonly IBackgroundTaskManager _backgroundTaskManager = new BackgroundTaskManagerFactory().BackgroundTaskManager;

		public Window TaskManagerWindow { get; internal set; }

		bool _shouldDisplaySystemTasks;

		public bool ShouldDisplaySystemTasks
		{
			get => _shouldDisplaySystemTasks;
			set
			{
				if (_shouldDisplaySystemTasks == value) return;
				_shouldDisplaySystemTasks = value;
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(BackgroundTasks));
			}
		}

		public bool CanUserCloseWindow
		{
			get; set;
		}

		string _message;

		public string Message
		{
			set
			{
				if (_message == value) return;
				_message = value;
				RaisePropertyChanged();
			}
			get => _message;
		}

		public TaskManagerOverviewDataContext(bool canBeClosed, string message)
		{
			CanUserCloseWindow = canBeClosed;
			Message = message;

			_backgroundTaskManager.PropertyChanged += BackgroundTaskManager_PropertyChanged;
		}

		private void BackgroundTaskManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChanged(nameof(BackgroundTasks));
		}

		internal void DoClose()
		{
			_backgroundTaskManager.PropertyChanged -= BackgroundTaskManager_PropertyChanged;
		}

		public ObservableCollection<ITaskInfo> BackgroundTasks
		{
			get
			{
				if (ShouldDisplaySystemTasks)
				{
					// Each read builds a new collection, so tasks added to the manager later
					// appear only after the next notification.
					return new ObservableCollection<ITaskInfo>(_backgroundTaskManager.TaskInfo.OrderByDescending(s => s.Id));
				}
				else
				{
					return new ObservableCollection<ITaskInfo>(_backgroundTaskManager.TaskInfo.OrderByDescending(s => s.Id).Where(s => !s.IsSystemTask));
				}
			}
		}
	}
}
