/*
 * Exception type for PowerPoint failures; the Exception-only constructor reuses the inner
 * exception's message, and the protected constructor restores state during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Presentations
{
    [Serializable]
    public class PowerPointException : Exception
    {
        public PowerPointException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Passing null throws NullReferenceException when Message is read.
        /// </summary>
        public PowerPointException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }

        public PowerPointException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected PowerPointException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
