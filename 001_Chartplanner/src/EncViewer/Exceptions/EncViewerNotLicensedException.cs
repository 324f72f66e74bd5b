/*
 * Exception type with no message or extra state of its own.
 */
using System;

namespace Chartplanner.EncViewer.Exceptions
{
	internal class EncViewerNotLicensedException : Exception
	{
		public EncViewerNotLicensedException() : base()
		{
		}
	}
}
