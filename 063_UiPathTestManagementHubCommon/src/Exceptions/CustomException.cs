/*
 * Base for the application's exceptions: every public constructor chain stores an
 * ApplicationErrorCode, and the data overloads also copy a dictionary or one key-value pair into
 * Exception.Data. Each data overload first chains to the matching message, or message-plus-inner,
 * constructor, so the code and message are set before Data is filled. Derived types either fix the
 * code themselves or pass the caller's code through.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UiPath.TestManagementHub.Common.Exceptions;

public abstract class CustomException : Exception
{
    protected CustomException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    protected CustomException(ApplicationErrorCode applicationErrorCode, string message) : base(message)
    { 
        this.ApplicationErrorCode = applicationErrorCode;
    }

    protected CustomException(ApplicationErrorCode applicationErrorCode, string message, Exception innerException) : base(message, innerException)
    {
        this.ApplicationErrorCode = applicationErrorCode;
    }

    /// <summary>
    /// A null dictionary is accepted and leaves Data empty; otherwise every entry is copied in
    /// enumeration order.
    /// </summary>
    protected CustomException(
        ApplicationErrorCode applicationErrorCode, string message, IDictionary<string, 
            object> data) : this(applicationErrorCode, message)
    {
        CustomExceptionDictionary(data);
    }
    
    protected CustomException(
        ApplicationErrorCode applicationErrorCode, string message, Exception innerException, IDictionary<string, 
            object> data) : this(applicationErrorCode, message, innerException)
    {
        CustomExceptionDictionary(data);
    }

    protected CustomException(ApplicationErrorCode applicationErrorCode, string message, KeyValuePair<string, object> data) : this(applicationErrorCode, message)
    {
        CustomExceptionKeyValuePair(data);
    }
    protected CustomException(ApplicationErrorCode applicationErrorCode, string message, Exception innerException, KeyValuePair<string, object> data) : this(applicationErrorCode, message, innerException)
    {
        CustomExceptionKeyValuePair(data);
    }

    // ReSharper disable once UnusedMember.Local
    private CustomException()
    {
    }

    public ApplicationErrorCode ApplicationErrorCode { get; set; }

    /// <summary>
    /// A default KeyValuePair has a null key, so passing default adds nothing. The value itself may
    /// be null, because only the key is checked.
    /// </summary>
    private void CustomExceptionKeyValuePair(KeyValuePair<string, object> data)
    {
        if (!string.IsNullOrEmpty(data.Key))
        {
            this.Data.Add(data.Key, data.Value);
        }
    }

    /// <summary>
    /// Keys go in through Data.Add, which throws if the key is already present in Data; values are
    /// stored as given, including null.
    /// </summary>
    private void CustomExceptionDictionary(IDictionary<string, object> data)
    {
        if (data != null)
        {
            foreach (var keyValuePair in data)
            {
                this.Data.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }
    }
}
