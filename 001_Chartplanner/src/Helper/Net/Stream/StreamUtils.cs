/*
 * Stream helpers that read a MemoryStream's content as text and copy a whole stream into a byte
 * array.
 */
using System.IO;

namespace Chartplanner.Helper.Net.Stream
{
    public static class StreamUtils
    {
        public static string GetStringValue(this MemoryStream memoryStream)
        {
            // Rewinds first, so the whole stream is read wherever its position was left.
            memoryStream.Position = 0;

            return new StreamReader(memoryStream).ReadToEnd();
        }

        public static byte[] ToByteArray( this System.IO.Stream stream )
        {
            long originalStreamPosition = 0;
            // Seekable streams are read from the start, and the finally block restores their
            // position. Other streams are read from their current position.
            if( stream.CanSeek )
            {
                originalStreamPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                byte[] byteArray = new byte[4096];
                int currentByteCount = 0;
                int numberOfBytesRead;
                while( ( numberOfBytesRead = stream.Read( byteArray, currentByteCount, byteArray.Length - currentByteCount ) ) > 0 )
                {
                    currentByteCount += numberOfBytesRead;
                    if( currentByteCount == byteArray.Length )
                    {
                        // When the buffer is exactly full, one extra byte is read to tell the end
                        // of the stream from more data, and the buffer doubles only if more
                        // exists. For example, 5000 bytes fill 4096, the extra byte grows the
                        // buffer to 8192 holding 4097, the next read adds 903, and the result is
                        // trimmed to 5000.
                        var nextByte = stream.ReadByte();
                        if( nextByte != -1 )
                        {
                            var temp = new byte[byteArray.Length * 2];
                            System.Buffer.BlockCopy( byteArray, 0, temp, 0, byteArray.Length );
                            System.Buffer.SetByte( temp, currentByteCount, ( byte )nextByte );
                            byteArray = temp;
                            currentByteCount++;
                        }
                    }
                }

                var result = byteArray;
                if( byteArray.Length != currentByteCount )
                {
                    result = new byte[currentByteCount];
                    System.Buffer.BlockCopy( byteArray, 0, result, 0, currentByteCount );
                }

                return result;
            }
            finally
            {
                if( stream.CanSeek )
                {
                    stream.Position = originalStreamPosition;
                }
            }
        }
    }
}
