// Stand-in for the ENCX chart renderer SDK's Library object: its DFS licence (dongle file) never validates.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ENCX
{
    /// <summary>
    /// The SDK library. The stand-in holds no licence: <see cref="ValidDFSFile"/> is always false,
    /// whatever dongle file it is constructed with.
    /// </summary>
    public class Library
    {
        public string DongleFile { get; private set; }

        public string Version => typeof(Library).Assembly.GetName().Version.ToString();

        /// <summary>
        /// Identifies this installation to the licensor (a hash of the machine name); it is no key.
        /// </summary>
        public string DFSInstallationId
        {
            get
            {
                using (var sha1 = SHA1.Create())
                {
                    var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                    return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
                }
            }
        }

        /// <summary>
        /// The stand-in cannot validate a DFS licence, so it refuses every dongle file.
        /// </summary>
        public bool ValidDFSFile => false;

        public void Construct(string dataPath, string dongleFile)
        {
            DongleFile = dongleFile;
        }
    }
}
