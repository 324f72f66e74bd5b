/*
 * Exception raised by the ADP wrapper and helper for failed COM releases, unset registry flags and
 * activation error replies, with the usual constructors including serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Chartplanner.ExternalSoftware.AdpSdkManager
{
    [Serializable]
    class AdpSdkException : Exception
    {
        public AdpSdkException()
        {
        }

        public AdpSdkException(string message) : base(message)
        {
        }

        public AdpSdkException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected AdpSdkException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
