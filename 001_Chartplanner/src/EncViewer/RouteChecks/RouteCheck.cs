/*
 * Runs a chart-based safety check over every leg of a route in parallel and gathers the per-leg
 * results into one RouteCheckResult. Execute starts one background task per leg. Each task first
 * looks the leg up in RouteCheckCache; on a miss it calls the ENCX checker, deserializes its XML
 * answer and stores it in the cache. Finished legs are merged into Result under a lock, which also
 * advances Progress and raises ProgressChanged. When all legs finish, progress is set to 100,
 * IsDone becomes true and RouteCheckDone fires; cancellation ends Execute without those steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Mapping;
using Chartplanner.Model;
using ENCX;
using Chartplanner.EncViewer.Exceptions;
using Chartplanner.EncViewer.RouteChecks.Models;

namespace Chartplanner.EncViewer.RouteChecks
{
	public class RouteCheck
	{
		private readonly IRoute _route;
		private readonly LayerContainer _layerContainer;
		private readonly ICpLogger _logger = new LoggingFactory().Controller.CpLogger;

		private int _progressPerLeg;
		/// <summary>
		/// A random id per instance, put into every log line so lines from concurrent checks can be
		/// told apart.
		/// </summary>
		private readonly Guid _correlationToken = Guid.NewGuid();
		/// <summary>
		/// Guards Result.RouteLegs and Progress, because legs finish on different threads and each
		/// one appends and adds to the count.
		/// </summary>
		private readonly object _lockObject = new object();

		internal RouteCheck(IRoute route)
		{
			_route = route;
		}

		/// <summary>
		/// ProgressChanged is raised while the leg lock is held, so handlers should not wait on
		/// other leg completions.
		/// </summary>
		public EventHandler<int> ProgressChanged;
		public EventHandler RouteCheckDone;

		public RouteCheckResult Result { get; private set; }

		public int Progress { get; private set; }

		public bool IsDone { get; private set; }

		public async Task Execute(CancellationToken cancellationToken)
		{
			// One ENCX checker instance is shared by all leg tasks.
			var routeCheck = new ENCX.RouteCheck
			{
				CheckAreasWithinSafetyDistance = true,
				CheckLinesWithinSafetyDistance = true,
			};
			var s57Manager = EncViewerLibrary.GetS57Manager();
			var s57Settings = EncViewerLibrary.GetS57Draw().DisplaySettings;

			// A fresh result is created on each Execute, and it fills up leg by leg as tasks
			// complete.
			Result = new RouteCheckResult();

			var tasks = new List<Task>();

			// Integer division: with 3 legs each adds 33, so Progress reaches 99 until the final
			// step sets 100. Zero legs avoids a division by zero, and more than 100 legs gives 0
			// per leg.
			_progressPerLeg = _route.Legs.Count > 0 ? 100 / _route.Legs.Count : 0;
			foreach (var leg in _route.Legs)
			{
				var task = ExecuteForLegAsync(routeCheck, s57Manager, s57Settings, leg, cancellationToken);
				tasks.Add(task);
			}

			try
			{
				// A cancelled leg makes WhenAll throw OperationCanceledException; any other leg
				// failure propagates out of Execute.
				await Task.WhenAll(tasks);
				
				// Sets an exact 100 to make up for the rounding loss in the per-leg step.
				UpdateProgress(100);
				IsDone = true;
				RouteCheckDone?.Invoke(this, EventArgs.Empty);
			}
			catch (OperationCanceledException)
			{
				Log("Route check cancelled.");
				return;
			}
		}

		/// <summary>
		/// Only resets state flags; running leg tasks are not stopped here, so callers cancel them
		/// separately.
		/// </summary>
		public void Invalidate()
		{
			IsDone = false;
			Progress = 0;
		}

		private async Task ExecuteForLegAsync(ENCX.RouteCheck routeCheck, S57Manager s57Manager, S57DisplaySettings settings, ILeg leg, CancellationToken cancellationToken)
		{
			// Passing the token lets Task.Run skip the leg entirely if cancellation came before it
			// started.
			var routeLegs = await Task.Run(() => ExecuteForLeg(leg, routeCheck, s57Manager, settings, cancellationToken), cancellationToken);

			OnLegDone(routeLegs);
		}

		private List<RouteLeg> ExecuteForLeg(ILeg leg, ENCX.RouteCheck routeCheck, S57Manager s57Manager, S57DisplaySettings settings, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			// The cache key covers leg geometry, XTDs and the safety contour, so a changed safety
			// contour forces a new ENCX run.
			if (!RouteCheckCache.TryGetFromCache(leg, settings.SafetyContourMetres, out var legRouteCheckResult))
			{
				Log($"{GetLegIdentifierForLog(leg)} not found in cache. Starting route check with ENCX.");
				
				legRouteCheckResult = PerformRouteCheckForLeg(routeCheck, s57Manager, settings, leg);

				// Two threads can both miss for the same leg; the later add throws, and that
				// thread still uses its own result.
				try
				{
					RouteCheckCache.AddToCache(leg, settings.SafetyContourMetres, legRouteCheckResult);
				}
				catch (RouteCheckCacheException)
				{
					Log($"{GetLegIdentifierForLog(leg)} was added to cache by another thread.");
				}

				Log($"{GetLegIdentifierForLog(leg)}: route check with ENCX done.");
			}
			else
			{
				Log($"{GetLegIdentifierForLog(leg)} found in cache.");
			}

			// The second check drops a result after an expensive ENCX run, though that result is
			// already in the cache.
			cancellationToken.ThrowIfCancellationRequested();

			// These are the cached objects themselves, so each later check of an equal leg
			// overwrites Leg with its own leg instance.
			foreach (var routeLeg in legRouteCheckResult.RouteLegs)
			{
				routeLeg.Leg = leg;
			}

			return legRouteCheckResult.RouteLegs;
		}

		private RouteCheckResult PerformRouteCheckForLeg(ENCX.RouteCheck routeCheck, S57Manager s57Manager, S57DisplaySettings settings, ILeg leg)
		{
			// Great-circle legs are checked as great circles; all others as rhumb lines.
			var routeType = leg.From.LegType == LegType.GreatCircle ? GeoLineType.glt_GREAT_CIRCLE : GeoLineType.glt_RHUMB_LINE;
			var geoPoints = new GeoPoints();

			// AddLatLon takes latitude first, hence Y before X.
			geoPoints.AddLatLon(leg.From.Position.Y, leg.From.Position.X);
			geoPoints.AddLatLon(leg.To.Position.Y, leg.To.Position.X);

			// One corridor width is used for both sides, namely the wider XTD: 0.1 and 0.25 give
			// 0.25 * 1852 = 463 m.
			var xtd = (leg.PortsideXtd > leg.StarboardXtd ? leg.PortsideXtd : leg.StarboardXtd) * 1852; // Convert to meters
			var result = routeCheck.Check(geoPoints, routeType, settings.SafetyContourMetres, xtd, s57Manager);

			return DeserializeRouteCheckResult(result);
		}

		/// <summary>
		/// ENCX returns its findings as an XML string, which is mapped back onto RouteCheckResult
		/// here.
		/// </summary>
		private RouteCheckResult DeserializeRouteCheckResult(string result)
		{
			var serializer = new XmlSerializer(typeof(RouteCheckResult));
			using (var reader = new StringReader(result))
			{
				return (RouteCheckResult)serializer.Deserialize(reader);
			}
		}

		private string GetLegIdentifierForLog(ILeg leg)
		{
			return $"Leg('{leg.From.Name}' - '{leg.To.Name}')";
		}

		private void OnLegDone(List<RouteLeg> routeLegs)
		{
			lock (_lockObject)
			{
				Result.RouteLegs.AddRange(routeLegs);
				UpdateProgress(Progress + _progressPerLeg);
			}
		}

		private void UpdateProgress(int progress)
		{
			Progress = progress;
			ProgressChanged?.Invoke(this, Progress);
			Log($"Route check progress: {Progress}%");
		}

		private void Log(string text)
		{
			_logger.Log($"{nameof(RouteCheck)}-{_correlationToken}: {text}");
		}
	}
}
