/*
 * Holds route check results for the whole process, keyed by a string made from leg geometry, XTDs
 * and safety contour. Both access methods share one lock. Entries are only added; nothing in this
 * class removes them.
 */
using System.Collections.Generic;
using Chartplanner.EncViewer.Exceptions;
using Chartplanner.EncViewer.RouteChecks.Models;
using Chartplanner.Model;

namespace Chartplanner.EncViewer.RouteChecks
{
	internal static class RouteCheckCache
	{
		private static readonly Dictionary<string, RouteCheckResult> _cache = new Dictionary<string, RouteCheckResult>();
		private static readonly object _lockObject = new object();

		public static bool TryGetFromCache(ILeg leg, double safetyContourMetres, out RouteCheckResult result)
		{
			lock(_lockObject)
			{
				var key = GetKey(leg, safetyContourMetres);
				return _cache.TryGetValue(key, out result);
			}
		}

		public static void AddToCache(ILeg leg, double safetyContourMetres, RouteCheckResult result)
		{
			lock (_lockObject)
			{
				var key = GetKey(leg, safetyContourMetres);
				// Throws instead of overwriting, so callers racing on the same leg must catch
				// RouteCheckCacheException.
				if (_cache.ContainsKey(key))
				{
					throw new RouteCheckCacheException("There is already an item in the cache for this leg configuration.");
				}

				_cache.Add(key, result);
			}
		}

		/// <summary>
		/// Numbers are formatted with the current culture, and positions must match exactly, so a
		/// change in the last digit gives a separate entry.
		/// </summary>
		private static string GetKey(ILeg leg, double safetyContourMetres)
		{
			// The key holds both endpoints, the start type, both XTDs and the safety contour, so
			// any edit to these gives a new key.
			return $"({leg.From.Position.X},{leg.From.Position.Y})" +
				$"-({leg.To.Position.X},{leg.To.Position.Y})" +
				$"-{leg.From.LegType}" +
				$"-{leg.PortsideXtd}" +
				$"-{leg.StarboardXtd}" +
				$"-{safetyContourMetres}";
		}
	}
}
