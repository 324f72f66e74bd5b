/*
 * Choices when the export and imported RTZ versions differ: cancel, or keep either version.
 */
namespace Chartplanner.Rtz
{
    public enum VersionMismatchChoice
    {
        CancelExport,
        UseExportVersion,
        UseImportedVersion
    }
}
