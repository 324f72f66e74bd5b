/*
 * Internal exception that CpLicense throws when the license JSON lacks parts it dereferences; the
 * original NullReferenceException is kept as the inner exception, and the usual constructor set is
 * provided, including the serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace Chartplanner.License.Exceptions
{
    [Serializable]
    class LicenseFileContentNotAsExpectedException : Exception
    {
        public LicenseFileContentNotAsExpectedException()
        {
        }

        public LicenseFileContentNotAsExpectedException(string message) : base(message)
        {
        }

        public LicenseFileContentNotAsExpectedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected LicenseFileContentNotAsExpectedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
