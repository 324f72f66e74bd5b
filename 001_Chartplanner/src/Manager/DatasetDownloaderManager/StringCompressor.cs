/*
 * Turns a buffer made of a 4-byte length prefix followed by gzip data back into a UTF-8 string;
 * the prefix sets the decompressed size.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    public class StringCompressor : IStringCompressor
    {

        public string DecompressStringFromByteArray(byte[] gZipBuffer)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // BitConverter reads the prefix in the machine's byte order; the output buffer has
                // exactly this many bytes, so no more decompressed data is read.
                int msgLength = BitConverter.ToInt32(gZipBuffer, 0);
                ms.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                byte[] buffer = new byte[msgLength];

                ms.Position = 0;
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    int offset = 0;
                    int read;
                    // Read may return fewer bytes than requested, so the loop continues until the
                    // buffer is full or the stream ends; any unfilled bytes stay zero and are
                    // decoded too.
                    while (offset < buffer.Length && (read = zip.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }

                return Encoding.UTF8.GetString(buffer);
            }
        }
    }
}
