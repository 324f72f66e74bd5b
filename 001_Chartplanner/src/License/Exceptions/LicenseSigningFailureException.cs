/*
 * Internal exception that ValidateSignature raises for missing data, a missing signature or a
 * failed RSA check; the outer message is fixed, and an inner instance of the same type carries the
 * specific reason.
 */
using System;
using System.Runtime.Serialization;

namespace Chartplanner.License.Exceptions
{
    [Serializable]
    class LicenseSigningFailureException : Exception
    {
        public LicenseSigningFailureException()
        {
        }

        public LicenseSigningFailureException(string message) : base(message)
        {
        }

        public LicenseSigningFailureException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected LicenseSigningFailureException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
