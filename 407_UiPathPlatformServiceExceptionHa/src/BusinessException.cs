using System;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.ExceptionHandling;

/// <summary>
/// Base of the errors that a caller's request causes, such as acting on a partition in the wrong
/// state; each subclass carries its own status marker.
/// </summary>
[Serializable]
public abstract class BusinessException : Exception
{
  protected BusinessException()
  {
  }

  protected BusinessException(string message)
    : base(message)
  {
  }

  protected BusinessException(string message,
                              Exception innerException)
    : base(message, innerException)
  {
  }

  protected BusinessException(SerializationInfo serializationInfo,
                              StreamingContext streamingContext)
    : base(serializationInfo, streamingContext)
  {
  }
}
