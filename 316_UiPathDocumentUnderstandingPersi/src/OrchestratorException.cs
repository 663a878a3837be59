/*
 * Represents a failed Orchestrator call and can carry the HTTP status code of the response.
 * TaskExtensions builds it from an HttpOperationException. It is marked serializable and has the
 * standard protected serialization constructor.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.DocumentUnderstanding.Persistence
{
    [Serializable]
    public class OrchestratorException : Exception
    {
        /// <summary>
        /// Constructors that take no status leave this at default(HttpStatusCode), which is 0.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        public OrchestratorException(string message)
            : base(message)
        {
        }

        public OrchestratorException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public OrchestratorException(string message, HttpStatusCode statusCode)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public OrchestratorException(string message, Exception inner, HttpStatusCode statusCode)
            : base(message, inner)
        {
            StatusCode = statusCode;
        }

        protected OrchestratorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
