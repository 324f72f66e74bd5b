/*
 * Splits every file under a directory tree into two queues, with chosen file names going to a
 * "last" queue and all others to a "first" queue, and checks for pause or cancel after each file.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class FileListBuilder : FunBase, IFileListBuilder
    {
        public FileListBuilder(DatasetManagerFactory factory) : base(factory) { }

        public void Build(string sourceDirectory, List<string> filesNamesToDoLast, out ConcurrentQueue<string> filesToDoFirst, out  ConcurrentQueue<string> filesToDoLast)
        {
            filesToDoFirst = new ConcurrentQueue<string>();
            filesToDoLast = new ConcurrentQueue<string>();
            // A missing source directory yields two empty queues rather than an error.
            if (Directory.Exists(sourceDirectory))
            {
                foreach (var fileFullName in Directory.EnumerateFiles(sourceDirectory, "*.*", SearchOption.AllDirectories))
                {
                    // Matches on the bare file name with List.Contains, which is case-sensitive:
                    // "x\y\Z.TXT" goes last only if the list holds "Z.TXT" exactly. A null list
                    // puts everything first.
                    if (filesNamesToDoLast != null &&  filesNamesToDoLast.Contains(Path.GetFileName(fileFullName)))
                    {
                        filesToDoLast.Enqueue(fileFullName);
                    }
                    else
                    {
                        filesToDoFirst.Enqueue(fileFullName);
                    }
                    OnPauseCancel();
                }
            }
        }

    }
}
