/*
 * Server failure that keeps the status code, the server's text and the request URL. Its message
 * reads like "Not found (NotFound).", and a null status gives "Not found ()."
 */
using System;
using System.Net;

namespace UiPath.CommandLine.Core.Exceptions
{
    public class ServerOperationFailedException : Exception
    {
        public HttpStatusCode? StatusCode { get; }
        public string ServerMessage { get; }
        public string RequestUrl { get; }

        public ServerOperationFailedException(string serverMessage, HttpStatusCode? statusCode, string requestUrl, Exception innerException) : base($"{serverMessage} ({statusCode}).", innerException)
        {
            StatusCode = statusCode;
            ServerMessage = serverMessage;
            RequestUrl = requestUrl;
        }
           
    }
}
