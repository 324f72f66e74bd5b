/*
 * Computes MD5 hashes of byte arrays and files and compares them as hexadecimal strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Chartplanner.Helper.Net.Md5
{
    public static class Md5
    {
        /// <summary>
        /// The hash is built as uppercase hex and compared ignoring case, so a lowercase expected
        /// hash also matches.
        /// </summary>
        public static bool Check(byte[] data, string md5Hash)
        {
            var stringBuilder = new StringBuilder();


            var md5CryptoService = new MD5CryptoServiceProvider();

            // Compute the hash of the data.
            foreach (byte t in md5CryptoService.ComputeHash(data))
            {
                stringBuilder.Append(t.ToString("X2")); //Converts to Hex
            }


            // Compare the hash with that of the data.
            return StringComparer.OrdinalIgnoreCase.Compare(md5Hash, stringBuilder.ToString()) == 0;
        }

        public static bool Check(string fileName, string md5Hash)
        {
            // This comparison is case-sensitive against the uppercase hex from Create, so md5Hash
            // must be uppercase and have no dashes.
            return (md5Hash == Create(fileName));
        }

        public static string Create(string fileName)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(fileName))
                {
                    // BitConverter separates bytes with dashes; removing them leaves 32 uppercase
                    // hex characters.
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
        }
    }
}
