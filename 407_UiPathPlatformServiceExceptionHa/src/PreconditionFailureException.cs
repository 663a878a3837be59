/*
 * Exception answered with 412 Precondition Failed through its StatusCodeAttribute, and kept out of
 * coverage figures. The middleware writes this exception's message and 412 into the JSON body,
 * unless a configured mapping for this exact type takes priority.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.ExceptionHandling;

[Serializable]
[StatusCode(HttpStatusCode.PreconditionFailed)]
[ExcludeFromCodeCoverage]
public class PreconditionFailureException : Exception
{
  public PreconditionFailureException(string message)
    : base(message)
  {
  }

  public PreconditionFailureException(string message,
                                      Exception innerException)
    : base(message, innerException)
  {
  }

  public PreconditionFailureException()
  {
  }

  protected PreconditionFailureException(SerializationInfo info,
                                         StreamingContext context)
    : base(info, context)
  {
  }
}
