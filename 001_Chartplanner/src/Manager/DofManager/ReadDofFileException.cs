/*
 * Exception thrown by ReadNtmOutfit for a missing, empty or unusable DOF file. It is serializable
 * and carries a message and an optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Chartplanner.Manager.DofManager
{
    [Serializable]
    public class ReadDofFileException : Exception
    {
        public ReadDofFileException(string message) : base(message)
        {
        }

        public ReadDofFileException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ReadDofFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
