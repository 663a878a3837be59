/*
 * Serializable exception that adds no state of its own, so callers can catch it by type. It keeps
 * a message and an optional inner exception just as a plain Exception does.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Model.Exceptions
{
    [Serializable()]
    public class ReportDocumentException : Exception
    {
        public ReportDocumentException()
        {
        }

        public ReportDocumentException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException so that its details stay available.
        /// </summary>
        public ReportDocumentException(string message, Exception inner)
            : base(message, inner)
        {
        }

        // This constructor is required for the serialization mechanism
        protected ReportDocumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
