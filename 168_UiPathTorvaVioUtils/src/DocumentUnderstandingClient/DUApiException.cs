/*
 * A serializable exception for failed Document Understanding service calls. Alongside the message,
 * it carries the HTTP status, the raw response body and two diagnostic header values.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    [Serializable]
    public class DUApiException : Exception
    {
        public HttpStatusCode HttpStatusCode { get; set; }
        public string HttpResponseContent { get; set; }
        public string CfRay { get; set; }
        public string AppId { get; set; }

        public DUApiException()
        {
        }

        public DUApiException(string message)
            : base(message)
        {
        }

        public DUApiException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores only the base exception state; the four extra properties are not part of the
        /// serialized data, so they keep their defaults after deserialization.
        /// </summary>
        protected DUApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DUApiException(string message, HttpStatusCode httpStatusCode, string httpResponseContent, string cfray, string appId)
            : base(message)
        {
            HttpStatusCode = httpStatusCode;
            HttpResponseContent = httpResponseContent;
            CfRay = cfray;
            AppId = appId;
        }
    }
}
