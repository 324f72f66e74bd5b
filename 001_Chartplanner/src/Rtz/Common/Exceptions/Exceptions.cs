/*
 * Declares three serializable exception types for RTZ errors: two carry only a message, while the
 * serialization one also wraps the inner exception that caused it.
 */
using System;

namespace Chartplanner.Rtz.Common.Exceptions
{
    [Serializable()]
    public class RtzValidationException : Exception
    {
        public RtzValidationException(string message) : base(message) { }
    }

    [Serializable()]
    public class RtzSerializationException : Exception
    {
        public RtzSerializationException(string message, Exception innerException)
            : base(message, innerException) { }
    }
    
    [Serializable()]
    public class InvalidRtzException : Exception
    {
        public InvalidRtzException(string message) : base(message) { }
    }
}
