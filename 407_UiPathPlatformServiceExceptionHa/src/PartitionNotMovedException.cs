/*
 * Business exception answered with 409 Conflict through its own StatusCodeAttribute. It offers the
 * usual constructors, including the serialization one. The middleware returns its message unless a
 * configured mapping for this exact type chooses another status.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.ExceptionHandling;

[Serializable]
[StatusCode(HttpStatusCode.Conflict)]
public class PartitionNotMovedException :
  BusinessException
{
  public PartitionNotMovedException()
  {
  }

  public PartitionNotMovedException(string message)
    : base(message)
  {
  }

  public PartitionNotMovedException(string message,
                                    Exception innerException)
    : base(message, innerException)
  {
  }

  protected PartitionNotMovedException(SerializationInfo serializationInfo,
                                       StreamingContext streamingContext)
    : base(serializationInfo, streamingContext)
  {
  }
}
