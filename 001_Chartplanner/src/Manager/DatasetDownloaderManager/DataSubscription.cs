/*
 * Plain data classes for one dataset subscription: a name, a volume label and a file index whose
 * entries each hold a path, a byte size and a hash string.
 */
using System;
using System.Collections.Generic;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    public class DataSubscription
    {
        public string Name { get; set; }
        public FileIndex Files { get; set; }
        public string VolumeLabel { get; set; }
    }

    public class FileIndex
    {
        public List<FileIndexFile> Files { get; set; }
    }

    public class FileIndexFile
    {
        public string Path { get; set; }
        public Int64 FileSize { get; set; }
        public String FileMd5Hash { get; set; }
    }
}
