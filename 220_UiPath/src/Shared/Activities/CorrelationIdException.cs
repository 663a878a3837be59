/*
 * Wraps another exception, prefixing its message with a request correlation id and keeping the
 * original as the inner exception.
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
        /// innerException must not be null, because its Message is read while the base message is
        /// built.
        /// </summary>
        public CorrelationIdException(string correlationId, Exception innerException)
            : base($"Request CorrelationId: {correlationId}\n{innerException.Message}", innerException)
        {
            CorrelationId = correlationId;
        }


        protected CorrelationIdException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
