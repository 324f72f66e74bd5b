/*
 * Starts a RouteCheck for the model's current route and restarts it, debounced, whenever the route
 * changes. The constructor subscribes to route changes and dispatches a first check only when the
 * library reports a valid license. Each change cancels the running check, invalidates it and arms
 * a one-shot timer; further changes within the delay replace that timer, so only the last change
 * dispatches. RouteCheckDispatched announces each new RouteCheck before it starts running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Model;

namespace Chartplanner.EncViewer.RouteChecks
{
	public class RouteCheckDispatcher : IRouteCheckDispatcher, IDisposable
	{
		public event EventHandler<RouteCheck> RouteCheckDispatched;

		private readonly IMainModel _mainModel;
		/// <summary>
		/// Debounce delay of five seconds between the last route change and a new check.
		/// </summary>
		private readonly int _delayInMilliseconds = 5000;

		private Timer _debounceTimer;
		private Task _currentRouteCheckTask;
		private CancellationTokenSource _currentTaskCancellationTokenSource;
		private readonly ICpLogger _logger = new LoggingFactory().Controller.CpLogger;

		public RouteCheckDispatcher(IMainModel mainModel)
		{
			_mainModel = mainModel;

			if (EncViewerLibrary.HasValidLicense())
			{
				mainModel.RouteChangeMonitor.RouteChanged += OnRouteChanged;
				DispatchRouteCheck();
			}
		}

		public RouteCheck CurrentRouteCheck { get; private set; }

		public void CancelOngoingTasks()
		{
			if (_currentRouteCheckTask != null && !_currentRouteCheckTask.IsCompleted)
			{
				Log($"Cancelling previous RouteCheck task.");
				_currentTaskCancellationTokenSource.Cancel();
			}
		}

		public void Dispose()
		{
			_debounceTimer?.Dispose();
			_currentTaskCancellationTokenSource?.Dispose();
			_mainModel.RouteChangeMonitor.RouteChanged -= OnRouteChanged;
		}

		private void OnRouteChanged(object sender, EventArgs e)
		{
			ScheduleDispatchRouteCheck();
		}

		private void ScheduleDispatchRouteCheck()
		{
			_debounceTimer?.Dispose();
			// A period of Timeout.Infinite makes the timer fire once; its callback runs on a
			// thread-pool thread.
			_debounceTimer = new Timer(_ => DispatchRouteCheck(), null, _delayInMilliseconds, Timeout.Infinite);
			CancelOngoingTasks();
			// Listeners still holding the old check see IsDone false and Progress 0 until the new
			// one is dispatched.
			CurrentRouteCheck?.Invalidate();
		}

		private void DispatchRouteCheck()
		{
			Log("Route changed; dispatching new RouteCheck.");

			// The route is read at dispatch time, so edits made during the delay are included.
			CurrentRouteCheck = new RouteCheck(_mainModel.Route);
			RouteCheckDispatched?.Invoke(this, CurrentRouteCheck);

			_currentTaskCancellationTokenSource = new CancellationTokenSource();
			_currentRouteCheckTask = CurrentRouteCheck.Execute(_currentTaskCancellationTokenSource.Token);
		}

		private void Log(string text)
		{
			_logger.Log($"{nameof(RouteCheckDispatcher)}: {text}");
		}
	}
}
