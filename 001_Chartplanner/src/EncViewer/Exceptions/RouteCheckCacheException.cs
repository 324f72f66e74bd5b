/*
 * Thrown by RouteCheckCache.AddToCache when a key is already cached.
 */
using System;

namespace Chartplanner.EncViewer.Exceptions
{
	class RouteCheckCacheException : Exception
	{
		public RouteCheckCacheException(string message) : base(message)
		{
		}
	}
}
