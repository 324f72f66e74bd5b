/*
 * Decompresses a gzip byte buffer into a string.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager
{
    public interface IStringCompressor
    {
        string DecompressStringFromByteArray(byte[] gZipBuffer);
    }
}
