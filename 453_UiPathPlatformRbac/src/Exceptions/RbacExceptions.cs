/*
 * Defines the exceptions raised by the RBAC code. One wraps a failed HTTP call together with its
 * status code, the original exception and the response body. An abstract base tags each RBAC error
 * with an ErrorCodes value and can copy extra context into the standard Exception.Data dictionary.
 * RbacRecordNotFoundException is the one concrete subclass of that base shown, and it passes only
 * a code and a message.
 */
using UiPath.Platform.Rbac.Enums;
using System.Net;
using System.Runtime.Serialization;

namespace UiPath.Platform.Rbac.Exceptions;

[Serializable]
public class HttpClientApiException : HttpRequestException
{
    public HttpStatusCode StatusCode { get; }
    public HttpRequestException Ex { get; }
    public string ResponseContent { get; }

    public HttpClientApiException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Only this constructor fills StatusCode, Ex and ResponseContent. With the other constructor
    /// they keep their defaults: a zero status and null references.
    /// </summary>
    public HttpClientApiException(string message, HttpStatusCode statusCode, HttpRequestException ex, string responseContent) : base(message)
    {
        StatusCode = statusCode;
        Ex = ex;
        ResponseContent = responseContent;
    }

    protected HttpClientApiException(SerializationInfo info, StreamingContext context)
    {
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
    }
}

public abstract class RbacCustomBaseException : Exception
{
    public ErrorCodes ErrorCode { get; set; }
    /// <summary>
    /// Being private, the parameterless constructor forces every subclass to chain to one of the
    /// protected constructors.
    /// </summary>
    private RbacCustomBaseException()
    {
    }

    protected RbacCustomBaseException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    protected RbacCustomBaseException(ErrorCodes errorCode, string message) : base(message)
    {
        ErrorCode = errorCode;
    }
    
    protected RbacCustomBaseException(ErrorCodes errorCode, string message, Exception innerException) : base(message, innerException)
    {
        ErrorCode = errorCode;
    }

    /// <summary>
    /// The data overloads chain to the plain constructor first, so ErrorCode and Message are set
    /// before any entries are copied.
    /// </summary>
    protected RbacCustomBaseException(ErrorCodes errorCode, string message, IDictionary<string, object> data) 
        :this(errorCode, message)
    {
        CustomExceptionDictionary(data);
    }

    protected RbacCustomBaseException(ErrorCodes errorCode, string message, Exception innerException, IDictionary<string, object> data) 
        :this(errorCode, message, innerException)
    {
        CustomExceptionDictionary(data);
    }

    protected RbacCustomBaseException(ErrorCodes errorCode, string message, KeyValuePair<string, object> data)
        : this(errorCode, message)
    {
        CustomExceptionKeyValuePair(data);
    }

    protected RbacCustomBaseException(ErrorCodes errorCode, string message, Exception innerException, KeyValuePair<string, object> data)
        : this(errorCode, message, innerException)
    {
        CustomExceptionKeyValuePair(data);
    }

    /// <summary>
    /// A pair with a null or empty key is dropped silently rather than added.
    /// </summary>
    private void CustomExceptionKeyValuePair(KeyValuePair<string, object> data)
    {
        if (!string.IsNullOrEmpty(data.Key))
        {
            Data.Add(data.Key, data.Value);
        }
    }
    /// <summary>
    /// A null dictionary adds nothing; otherwise each entry is copied as is, including entries
    /// whose value is null.
    /// </summary>
    private void CustomExceptionDictionary(IDictionary<string, object> data)
    {
        if (data != null)
        {
            foreach (var kv in data)
            {
                Data.Add(kv.Key, kv.Value);
            }
        }
    }
}

/// <summary>
/// Represents an exception that is thrown when a record is not found in the database.
/// </summary>
[Serializable]
public class RbacRecordNotFoundException : RbacCustomBaseException
{
    public RbacRecordNotFoundException(ErrorCodes applicationErrorCode, string message) 
        : base(applicationErrorCode, message)
    {
    }

    protected RbacRecordNotFoundException(SerializationInfo info, StreamingContext context) 
        : base(info, context)
    {
    }
}
