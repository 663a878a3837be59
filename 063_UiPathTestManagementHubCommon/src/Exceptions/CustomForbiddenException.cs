/*
 * Signals a forbidden request with an ApplicationErrorCode chosen by the caller. Its constructors
 * cover every mix of optional inner exception with dictionary or single-entry data. All of them
 * delegate to CustomException, which stores the code and fills Exception.Data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UiPath.TestManagementHub.Common.Exceptions;

[Serializable]
public class CustomForbiddenException : CustomException
{
    public CustomForbiddenException(ApplicationErrorCode applicationErrorCode, string message) : base(applicationErrorCode, message)
    {
    }

    public CustomForbiddenException(ApplicationErrorCode applicationErrorCode, string message, Exception innerException) : base(applicationErrorCode, message, innerException)
    {
    }

    public CustomForbiddenException(ApplicationErrorCode applicationErrorCode, string message, IDictionary<string, object> data) : base(applicationErrorCode, message, data)
    {
    }

    /// <summary>
    /// The inner exception becomes Exception.InnerException, while the dictionary entries are
    /// copied into this exception's own Data rather than the inner one's.
    /// </summary>
    public CustomForbiddenException(ApplicationErrorCode applicationErrorCode, string message, Exception innerException, IDictionary<string, object> data) : base(applicationErrorCode, message, innerException, data)
    {
    }

    public CustomForbiddenException(ApplicationErrorCode applicationErrorCode, string message, KeyValuePair<string, object> data) : base(applicationErrorCode, message, data)
    {
    }

    public CustomForbiddenException(ApplicationErrorCode applicationErrorCode, string message, Exception innerException, KeyValuePair<string, object> data) : base(applicationErrorCode, message, innerException, data)
    {
    }

    /// <summary>
    /// Rebuilds the exception during deserialization by passing info and context to the base
    /// unchanged.
    /// </summary>
    protected CustomForbiddenException(
        SerializationInfo info,
        StreamingContext context) : base(info, context)
    {
    }
}
