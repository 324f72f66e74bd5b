/*
 * Exposes a RouteCheck's progress and an estimated finish time to a progress window. It follows
 * ProgressChanged of one RouteCheck at a time; UpdateRouteCheck moves that subscription to a new
 * check and restarts the clock used for the estimate. Every percentage change also notifies
 * EstimatedEndTimeUtc, which is recomputed on each read.
 */
using System;
using System.Windows.Input;
using Chartplanner.WpfUtils;

namespace Chartplanner.EncViewer.RouteChecks
{
	public class RouteCheckProgressViewModel : ObservableBase
	{
		private DateTime _startTimeUtc;
		private RouteCheck _routeCheck;
		private int _percentageCompleted;

		public event EventHandler CloseWindowRequested;

		public RouteCheckProgressViewModel(RouteCheck routeCheck)
		{
			_startTimeUtc = DateTime.UtcNow;

			_routeCheck = routeCheck;
			// Seeds the current value so that a window opened mid-check does not start at 0.
			PercentageCompleted = _routeCheck.Progress;
			_routeCheck.ProgressChanged += OnProgressChanged;
		}

		public ICommand CloseWindow => new RelayCommand((o) => Close());

		public int PercentageCompleted
		{
			get => _percentageCompleted;
			set
			{
				_percentageCompleted = value;
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(EstimatedEndTimeUtc));
			}
		}

		public DateTime? EstimatedEndTimeUtc => GetEstimatedEndTimeUtc();

		public void UpdateRouteCheck(RouteCheck routeCheck)
		{
			// Unsubscribe first so that the old check no longer drives this view model.
			_routeCheck.ProgressChanged -= OnProgressChanged;

			_routeCheck = routeCheck;
			_routeCheck.ProgressChanged += OnProgressChanged;
			PercentageCompleted = _routeCheck.Progress;
			_startTimeUtc = DateTime.UtcNow;
		}

		private void OnProgressChanged(object sender, int e)
		{
			PercentageCompleted = e;
		}

		private void Close()
		{
			CloseWindowRequested?.Invoke(this, EventArgs.Empty);
			CloseAssociatedWindow();
		}

		/// <summary>
		/// Linear extrapolation from the time elapsed since start. Below 5% it returns null: e.g.
		/// 20% after 10 s gives 500 ms per percent, and 80 remaining puts the end 40 s from now.
		/// </summary>
		private DateTime? GetEstimatedEndTimeUtc()
		{
			if (_percentageCompleted < 5)
			{
				return null;
			}

			var nowUtc = DateTime.UtcNow;
			var elapsed = (nowUtc - _startTimeUtc).TotalMilliseconds;
			var averageTimeToCompleteOnePercent = elapsed / _percentageCompleted;
			var remainingPercentage = 100 - _percentageCompleted;
			var remainingExpectedMilliseconds = remainingPercentage * averageTimeToCompleteOnePercent;
			var estimatedEndTimeUtc = nowUtc.AddMilliseconds(remainingExpectedMilliseconds);

			return estimatedEndTimeUtc;
		}
	}
}
