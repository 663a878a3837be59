/*
 * Exception type for Classification Station with the standard constructor set: empty, message
 * only, message with inner exception, and the protected serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.TorvaVio.ClassificationStation
{
    /// <summary>
    /// Custom exception of Classification Station
    /// </summary>
    internal class ClassificationStationException : Exception
    {
        public ClassificationStationException()
        {
        }

        public ClassificationStationException(string message)
            : base(message)
        {
        }

        public ClassificationStationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when the exception is rebuilt from serialized data; the stored state is handed to
        /// the base Exception.
        /// </summary>
        protected ClassificationStationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
