/*
 * Exception answered with 502 Bad Gateway, set by the StatusCodeAttribute on this class. It offers
 * the standard four constructors, including the serialization one. The middleware returns its own
 * message, not a generic one, unless the configured mapping overrides its status.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.ExceptionHandling;

[Serializable]
[StatusCode(HttpStatusCode.BadGateway)]
public class BadServiceResponseException : Exception
{
  public BadServiceResponseException()
  {
  }

  public BadServiceResponseException(string message) : base(message)
  {
  }

  public BadServiceResponseException(string message,
                                     Exception innerException) : base(message, innerException)
  {
  }

  protected BadServiceResponseException(SerializationInfo serializationInfo,
                                        StreamingContext streamingContext) : base(serializationInfo, streamingContext)
  {
  }
}
