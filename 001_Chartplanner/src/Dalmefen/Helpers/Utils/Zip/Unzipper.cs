/*
 * Zip contract that extracts an archive into a directory, or compresses a source path into a named
 * archive, optionally at a chosen level.
 */
namespace Dalmefen.Helpers.Utils.Zip
{
    public enum CompressionLevel
    {
        NoCompression = 0,
        Fastest = 1,
        Fast = 2,
        Normal = 3,
        Maximum = 4,
        Ultra = 5
    }

    public interface IZipCompress
    {
        void Extract(string zippedArchiveFile, string destinationDir);
        /// <summary>
        /// The size cap is an int, so it cannot exceed 2,147,483,647 bytes.
        /// </summary>
        void Compress(int maxSizeInByte, string archiveName, string sourcePath);
        void Compress(int maxSizeInByte, string archiveName, string sourcePath, CompressionLevel compressionLevel);
    }
}
