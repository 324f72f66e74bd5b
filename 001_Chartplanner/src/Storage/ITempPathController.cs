/*
 * Hands out temp file names, and deletes a given file only if it is a Chartplanner temp file.
 */
namespace Chartplanner.Storage
{
    public interface ITempPathController
    {
        string GetTempFileName();
        void DeleteFileIfItIsAChartplannerTempFile(string anyFullFileName);
    }
}
