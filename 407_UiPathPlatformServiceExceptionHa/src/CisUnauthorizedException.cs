/*
 * Exception answered with 401 Unauthorized through its StatusCodeAttribute, and kept out of
 * coverage figures. It has the usual four constructors. The middleware sends this exception's
 * message in the JSON body, unless a configured mapping for this type sets another status first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.ExceptionHandling;

[Serializable]
[StatusCode(HttpStatusCode.Unauthorized)]
[ExcludeFromCodeCoverage]
public class CisUnauthorizedException : Exception
{
  public CisUnauthorizedException()
  {
  }

  public CisUnauthorizedException(string message) : base(message)
  {
  }

  public CisUnauthorizedException(string message,
                                  Exception innerException) : base(message, innerException)
  {
  }

  protected CisUnauthorizedException(SerializationInfo serializationInfo,
                                     StreamingContext streamingContext) : base(serializationInfo,
                                     streamingContext)
  {
  }
}
