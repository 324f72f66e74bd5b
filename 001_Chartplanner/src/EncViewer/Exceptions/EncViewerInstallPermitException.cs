/*
 * Exception type that carries only a message and adds no other state.
 */
using System;

namespace Chartplanner.EncViewer.Exceptions
{
	internal class EncViewerInstallPermitException : Exception
	{
		public EncViewerInstallPermitException(string message) : base(message)
		{
		}
	}
}
