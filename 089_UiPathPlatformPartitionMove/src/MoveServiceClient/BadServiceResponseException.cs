/*
 * Exception thrown when the move service answers a callback with a non-success status; besides the
 * standard constructors, the protected serialization constructor pairs with [Serializable] to
 * rebuild instances from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Platform.Partition.Move.MoveServiceClient;

[Serializable]
public class BadServiceResponseException : Exception
{
    public BadServiceResponseException()
    {
    }

    public BadServiceResponseException(string message)
        : base(message)
    {
    }

    public BadServiceResponseException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected BadServiceResponseException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}
