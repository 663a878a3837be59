using System;
using System.Runtime.Serialization;

namespace UiPath.Excel.Exceptions
{
    /// <summary>
    /// An Excel operation that did not finish in the time it was given.
    /// </summary>
    [Serializable]
    public class TimeoutException : System.TimeoutException
    {
        public TimeoutException(string message) : base(message)
        {
        }

        public TimeoutException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected TimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
