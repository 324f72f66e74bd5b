/*
 * Custom exception with the usual constructor set; the [Serializable] attribute and the protected
 * serialization constructor let an instance be serialized and rebuilt from its serialized form.
 */
using System;
using System.Runtime.Serialization;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    [Serializable]
    public class DatasetDownloaderException : Exception
    {
        public DatasetDownloaderException()
        {
        }

        public DatasetDownloaderException(string message) : base(message)
        {
        }

        public DatasetDownloaderException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DatasetDownloaderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
