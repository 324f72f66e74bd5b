/*
 * Install path, version and installed state of the Enp software.
 */
using System;

namespace Chartplanner.ExternalSoftware.EnpSoftware
{
    public interface IEnpSoftwareDetails
    {
        string Path { get; }
        Version Version { get; }
        bool IsInstalled { get; }
    }
}
