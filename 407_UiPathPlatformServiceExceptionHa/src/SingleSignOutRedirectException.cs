/*
 * Exception answered with the non-standard status 440 through its StatusCodeAttribute. That number
 * has no HttpStatusCode name, so the ApiError status description becomes "440". The client still
 * receives this exception's message.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.ExceptionHandling;

[Serializable]
[StatusCode((HttpStatusCode)440)]
public class SingleSignOutRedirectException : Exception
{
  public SingleSignOutRedirectException()
  {
  }

  public SingleSignOutRedirectException(string message) : base(message)
  {
  }

  public SingleSignOutRedirectException(string message,
                                        Exception innerException) : base(message, innerException)
  {
  }

  protected SingleSignOutRedirectException(SerializationInfo serializationInfo,
                                           StreamingContext streamingContext) : base(serializationInfo,
                                           streamingContext)
  {
  }
}
