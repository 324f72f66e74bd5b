using System;

namespace Dalmefen.Helpers.Net.Exceptions
{
    /// <summary>
    /// Exception type for an outside process that failed or did not finish; carries only a message.
    /// </summary>
    public class ProcessException : Exception
    {
        public ProcessException(string message)
            : base(message)
        {
        }
    }
}
