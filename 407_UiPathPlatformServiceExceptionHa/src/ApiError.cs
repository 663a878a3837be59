/*
 * Holds the error body returned as JSON for a failed request. The status description is the enum's
 * name, such as NotFound for 404; for an unnamed code like 499 it is simply "499".
 */
using System.Net;

namespace UiPath.Platform.Service.ExceptionHandling;

public class ApiError
{
  public string Message { get; private set; } = string.Empty;
  public string Description { get; set; } = string.Empty;

  public ApiError(HttpStatusCode statusCode)
  {
    StatusCode = statusCode;
    StatusDescription = statusCode.ToString();
  }

  public ApiError(HttpStatusCode statusCode,
                  string message) : this(statusCode)
  {
    Message = message;
  }

  public HttpStatusCode StatusCode { get; private set; }
  public string StatusDescription { get; private set; }
}
