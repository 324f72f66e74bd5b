/*
 * Copies or moves dataset directories. CopyStrategy chooses all files, only new or newer files, or
 * differing files. CopyUsingFileList copies the given relative paths and also takes the already
 * existing files into account.
 */
using System.Collections.Generic;
using System.IO;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public enum CopyStrategy
    {
        AllFiles,
        OnlyNewOrNewerFiles,
        DifferentFiles
    }

    public interface ICopyDataset
    {
        void Copy(string sourceDirectory, string destinationDirectory, CopyStrategy copyStrategy);
        void CopyUsingFileList(List<string> relativefilePathsToCopy, List<FileInfo> existingFiles, string sourceDirectory, string destinationDirectory);
        
        void Move(string completedDir, string tempCacheDir);
    }
}
