using System;

namespace Chartplanner.ExternalSoftware.LorlavikSoftware
{
    /// <summary>
    /// Install state and version of the Lorlavik software, plus whether a newer version exists.
    /// </summary>
    public interface ILorlavikSoftwareDetails
    {
        string Path { get; }
        Version Version { get; }
        bool IsInstalled { get; }
        bool IsNewVersionAvailable { get; }
    }
}
