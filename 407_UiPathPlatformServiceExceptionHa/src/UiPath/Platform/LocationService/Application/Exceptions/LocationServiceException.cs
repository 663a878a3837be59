/*
 * Serializable exception with the four usual constructors and no StatusCodeAttribute. The
 * middleware therefore answers it with 500 and a generic message unless the configured mapping
 * lists it.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Platform.LocationService.Application.Exceptions;

[Serializable]
public class LocationServiceException : Exception
{
    public LocationServiceException()
    {
    }

    public LocationServiceException(string message) : base(message)
    {
    }

    public LocationServiceException(string message, Exception innerException) : base(message, innerException)
    {
    }

    protected LocationServiceException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
