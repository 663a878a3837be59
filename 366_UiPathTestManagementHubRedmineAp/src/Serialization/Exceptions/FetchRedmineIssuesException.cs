using System.Net;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Exceptions;

/// <summary>
/// The server answered a page of issues with an error status.
/// </summary>
public class FetchRedmineIssuesException : HttpClientApiException
{
    public FetchRedmineIssuesException(string message, HttpStatusCode statusCode) : base(message, statusCode)
    {
    }
}
