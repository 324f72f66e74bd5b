/*
 * Contract for a handler that processes a single file, given by its path.
 */
namespace Chartplanner.Manager.FileManager.FileProcessors
{
    internal interface IFileProcessor
    {
        void ProcessFile(string path);
    }
}
