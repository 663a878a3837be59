using System;

namespace UiPath.Kms.Infrastructure
{
    /// <summary>
    /// Ends a request with the given HTTP status code and message.
    /// </summary>
    public class HttpResponseException : Exception
    {
        public HttpResponseException(int statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
