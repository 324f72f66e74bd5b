/*
 * Builds two ConcurrentQueue outputs from a source directory, so the files named in
 * filesNamesToDoLast can be handled after the rest.
 */
using System.Collections.Concurrent;


namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IFileListBuilder
    {
        void Build(string sourceDirectory, System.Collections.Generic.List<string> filesNamesToDoLast, out ConcurrentQueue<string> filesToDoFirst, out ConcurrentQueue<string> filesToDoLast);
    }
}
