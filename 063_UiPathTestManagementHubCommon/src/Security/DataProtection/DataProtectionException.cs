/*
 * Carries a DataProtectionError classification alongside the usual message and inner exception, so
 * callers can tell a missing key from a badly formatted one.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.TestManagementHub.Common.Security.DataProtection;

[Serializable]
public class DataProtectionException :Exception
{
    /// <summary>
    /// Constructors that take no error type leave this at UnknownError.
    /// </summary>
    public DataProtectionError ErrorType { get; } = DataProtectionError.UnknownError;

    public DataProtectionException() { }

    public DataProtectionException(string message) : this(message,DataProtectionError.UnknownError) { }

    public DataProtectionException(string message, DataProtectionError errorType) : base(message)
    {
        ErrorType = errorType;
    }

    public DataProtectionException(string message, Exception innerException) : this(message,innerException,DataProtectionError.UnknownError) { }

    public DataProtectionException(string message, Exception innerException, DataProtectionError errorType) :
        base(message,innerException)
    {
        ErrorType = errorType;
    }

    /// <summary>
    /// Restores the message and inner exception from serialized data; ErrorType keeps its
    /// UnknownError initializer here.
    /// </summary>
    protected DataProtectionException(SerializationInfo serializationInfo,StreamingContext streamingContext) : base(
        serializationInfo,streamingContext) { }
}
