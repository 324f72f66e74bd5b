/*
 * Install details for the DLog software: registry and program paths, version, and whether a newer
 * version exists.
 */
using System;

namespace Chartplanner.ExternalSoftware.DLogSoftware
{
    public interface IDlogSoftwareDetails
    {
        string ProgramPath { get; }
        string RegistryPath { get; }
        Version Version { get; }
        bool IsInstalled { get; }
        bool IsNewVersionAvailable { get; }
    }
}
