/*
 * Serializable exception with the four usual constructors and no StatusCodeAttribute. The
 * middleware therefore answers it with 500 and a generic message, unless the configured mapping
 * lists this exact type.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.ExceptionHandling;

[Serializable]
public class OrganizationNotFoundException : Exception
{
  public OrganizationNotFoundException() { }
  public OrganizationNotFoundException(string message) : base(message) { }
  public OrganizationNotFoundException(string message, Exception innerException) : base(message, innerException) { }
  protected OrganizationNotFoundException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
}
