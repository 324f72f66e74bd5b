using System;

namespace Dalmefen.Helpers.Net.Exceptions
{
    /// <summary>
    /// A helper process (7-Zip, format) that failed or did not finish in time.
    /// </summary>
    public class ProcessException : Exception
    {
        public ProcessException(string message) : base(message)
        {
        }
    }
}
