/*
 * Business exception answered with 409 Conflict through the attribute declared on this class.
 * Because the attribute sits on this class itself, the middleware's lookup finds it despite
 * ignoring base-class attributes. The client receives this exception's message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.ExceptionHandling;

[Serializable]
[StatusCode(HttpStatusCode.Conflict)]
public class PartitionNotActiveException
  : BusinessException
{
  public PartitionNotActiveException()
  {
  }

  public PartitionNotActiveException(string message)
    : base(message)
  {
  }

  public PartitionNotActiveException(string message,
                                     Exception innerException)
    : base(message, innerException)
  {
  }

  protected PartitionNotActiveException(SerializationInfo serializationInfo,
                                        StreamingContext streamingContext)
    : base(serializationInfo, streamingContext)
  {
  }
}
