/*
 * Exception for client failures that can carry an HTTP status code, appending the code to the
 * message when one is given.
 */
using System;
using System.Net;

namespace UiPath.Orchestrator.AutomationOps.Common;

public class AutomationOpsClientException : Exception
{
    public AutomationOpsClientException()
    {
    }

    public AutomationOpsClientException(string message)
        : base(message)
    {
    }

    public AutomationOpsClientException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Enum interpolation uses the member name, so ("Missing", NotFound) gives "Missing, status
    /// code: NotFound".
    /// </summary>
    public AutomationOpsClientException(HttpStatusCode statusCode, string message)
        : base($"{message}, status code: {statusCode}")
    {
        StatusCode = statusCode;
    }

    /// <summary>
    /// Only the status-code constructor sets this; the others leave it at zero.
    /// </summary>
    public HttpStatusCode StatusCode { get; }
}
