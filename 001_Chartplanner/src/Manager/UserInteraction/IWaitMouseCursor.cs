using System;

namespace Chartplanner.Manager.UserInteraction
{
    /// <summary>
    /// Shows the wait cursor until disposed.
    /// </summary>
    public interface IWaitMouseCursor : IDisposable
    {
    }
}
