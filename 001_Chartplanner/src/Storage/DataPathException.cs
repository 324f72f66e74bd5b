/*
 * An Exception subclass with the four standard constructors. It includes the protected
 * serialization constructor that a Serializable exception needs to be rebuilt from
 * SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Chartplanner.Storage
{
    [Serializable]
    internal class DataPathException : Exception
    {
        public DataPathException()
        {
        }

        public DataPathException(string message) : base(message)
        {
        }

        public DataPathException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DataPathException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
