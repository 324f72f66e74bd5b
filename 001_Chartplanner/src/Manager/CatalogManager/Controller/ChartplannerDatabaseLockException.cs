/*
 * Internal serializable exception that carries only a message and an optional inner exception,
 * with the usual constructor set, including the protected one used when a serialized instance is
 * restored.
 */
using System;
using System.Runtime.Serialization;

namespace Chartplanner.Manager.CatalogManager.Controller
{
    [Serializable]
    internal class ChartplannerDatabaseLockException : Exception
    {
        public ChartplannerDatabaseLockException()
        {
        }

        public ChartplannerDatabaseLockException(string message) : base(message)
        {
        }

        public ChartplannerDatabaseLockException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ChartplannerDatabaseLockException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
