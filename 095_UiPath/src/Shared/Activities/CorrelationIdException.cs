/*
 * Wraps an exception with a request correlation id, prefixed to its message.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Shared.Activities
{
    [Serializable]
    public class CorrelationIdException : Exception
    {
        public string CorrelationId { get; set; }

        /// <summary>
        /// innerException must be non-null, because its Message is read to build the new message.
        /// </summary>
        public CorrelationIdException(string correlationId, Exception innerException)
            : base($"Request CorrelationId: {correlationId}\n{innerException.Message}", innerException)
        {
            CorrelationId = correlationId;
        }

        protected CorrelationIdException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
