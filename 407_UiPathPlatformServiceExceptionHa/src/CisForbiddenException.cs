/*
 * Exception answered with 403 Forbidden through its StatusCodeAttribute, and kept out of coverage
 * figures. Because the attribute is on this class itself, the middleware finds it even though its
 * lookup ignores base classes. The client then receives this exception's message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.ExceptionHandling;

[Serializable]
[StatusCode(HttpStatusCode.Forbidden)]
[ExcludeFromCodeCoverage]
public class CisForbiddenException : Exception
{
  public CisForbiddenException()
  {
  }

  public CisForbiddenException(string message) : base(message)
  {
  }

  public CisForbiddenException(string message,
                               Exception innerException) : base(message, innerException)
  {
  }

  protected CisForbiddenException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext) : base(serializationInfo,
                                  streamingContext)
  {
  }
}
