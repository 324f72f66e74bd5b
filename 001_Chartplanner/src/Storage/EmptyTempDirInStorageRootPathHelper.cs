/*
 * Creates a fresh, randomly named directory under temp in the storage root on construction and
 * deletes it with all contents on Dispose, which suits a using block.
 */
namespace Chartplanner.Storage 
{
    using System;
    using System.Diagnostics;
    using System.IO;

    [DebuggerStepThrough]
    public class EmptyTempDirInStorageRootPathHelper : IDisposable
    {
        public string dirName { get; private set; }

        public EmptyTempDirInStorageRootPathHelper()
        {
            dirName = Path.Combine(IO.StorageRootPath, "temp", Path.GetRandomFileName());
            
            Directory.CreateDirectory(dirName);
        }

        public void Dispose()
        {
            Directory.Delete(dirName, recursive: true);
        }
    }
}
