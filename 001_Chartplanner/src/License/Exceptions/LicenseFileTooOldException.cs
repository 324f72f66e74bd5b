/*
 * Internal exception that LicenseManager throws when a license file's LicenseDate is earlier than
 * that of the license currently in use, both when replacing the license and when Initialize reads
 * the stored file.
 */
using System;
using System.Runtime.Serialization;

namespace Chartplanner.License.Exceptions
{
    [Serializable]
    class LicenseFileTooOldException : Exception
    {
        public LicenseFileTooOldException()
        {
        }

        public LicenseFileTooOldException(string message) : base(message)
        {
        }

        public LicenseFileTooOldException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected LicenseFileTooOldException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
