/*
 * Converts between strings, UTF-8 bytes, memory streams and hexadecimal text.
 */
using System.IO;
using System.Text;

namespace Chartplanner.Helper.Net.String
{
    public static class StringUtils
    {
        public static string ByteArrayToUtf8String(byte[] data)
        {
            return Encoding.UTF8.GetString(data, 0, data.Length);
        }

        public static MemoryStream ToMemoryStream(this string value)
        {
            return ConvertStringToMemoryStream(value);
        }

        public static byte[] ToByteArray(this string value)
        {
            return GetByteArray(value);
        }

        public static MemoryStream ConvertStringToMemoryStream(string value)
        {
            var memoryStream = new MemoryStream();
            // The writer is flushed but not disposed, because disposing it would close the
            // returned stream. StreamWriter's default encoding writes UTF-8 without a byte order
            // mark.
            var streamWriter = new StreamWriter(memoryStream);
            streamWriter.Write(value);
            streamWriter.Flush();

            // set the Position to the begin of the stream 
            memoryStream.Position = 0;

            return memoryStream;
        }

        public static byte[] GetByteArray(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        public static string ByteArrayToHexString(this byte[] bytes)
        {
            var hexString = "";
            foreach (var byteToBeConverted in bytes)
            {
                // Each byte becomes two uppercase hex digits; for example, 10 becomes "0A".
                hexString += byteToBeConverted.ToString("X").PadLeft(2, '0');
            }

            return hexString;
        }

        public static byte[] HexStringToByteArray(this string hexString)
        {
            int stringLength = hexString.Length;
            // The length must be even, because with an odd length the last Substring throws.
            // "0AFF" gives the bytes 10 and 255.
            byte[] bytes = new byte[stringLength / 2];

            for (int i = 0; i < stringLength; i += 2)
            {
                bytes[i / 2] = System.Convert.ToByte(hexString.Substring(i, 2), 16);
            }

            return bytes;
        }
    }
}
