/*
 * Exception type that carries only a message and adds no state.
 */
using System;

namespace Chartplanner.EncViewer.Exceptions
{
	internal class EncViewerInstallEncException : Exception
	{
		public EncViewerInstallEncException(string message) : base(message)
		{
		}
	}
}
