/*
 * HTTP client error that adds a status code, the response body text, and a flag saying whether its
 * message may be passed on to the caller.
 */
using System.Net;

namespace UiPath.TestManagementHub.Common.Exceptions
{
    [Serializable]
    public class HttpClientApiException : HttpRequestException
    {
        /// <summary>
        /// Stays at its default of zero when a constructor without a status code is used.
        /// </summary>
        public HttpStatusCode StatusCode { get; }
        public string? ResponseContent { get; }

        /// <summary>
        /// Defaults to false; only constructors that take the flag change it.
        /// </summary>
        public bool PassErrorMessageToCaller { get; } = false;

        public HttpClientApiException() : base() { }

        /// <summary>
        /// This overload sets neither the status code nor the response content.
        /// </summary>
        public HttpClientApiException(string message, Exception innerException, bool passErrorMessageToCaller = false)
            : base(message, innerException)
        {
            PassErrorMessageToCaller = passErrorMessageToCaller;
        }

        public HttpClientApiException(string message, HttpStatusCode statusCode, string? responseContent = null, bool passErrorMessageToCaller = false)
            : base(message)
        {
            StatusCode = statusCode;
            ResponseContent = responseContent;
            PassErrorMessageToCaller = passErrorMessageToCaller;
        }

        public HttpClientApiException(string message, HttpStatusCode statusCode, Exception innerException, string? responseContent = null, bool passErrorMessageToCaller = false)
            : base(message, innerException)
        {
            StatusCode = statusCode;
            ResponseContent = responseContent;
            PassErrorMessageToCaller = passErrorMessageToCaller;
        }
    }
}
