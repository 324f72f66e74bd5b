/*
 * Contract that creates a diagnostics zip archive from a given path and returns a string.
 */
namespace Chartplanner.Manager.SupportManager
{
    public interface ICreateDiagnosticsZipArchive
    {
        string Create(string path);
    }
}
