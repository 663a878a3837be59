/*
 * Reports a duplicate key with the fixed code ApplicationErrorCode.DuplicateKey. A dictionary or a
 * single entry can be attached to Exception.Data through CustomException.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Common.Exceptions;

public class CustomDuplicateKeyException : CustomException
{
    public CustomDuplicateKeyException(string message) : base(ApplicationErrorCode.DuplicateKey, message)
    {
    }

    public CustomDuplicateKeyException(string message, IDictionary<string, object> data) : base(ApplicationErrorCode.DuplicateKey, message, data)
    {
    }

    /// <summary>
    /// A pair whose key is null or empty is skipped, so Data stays empty.
    /// </summary>
    public CustomDuplicateKeyException(string message, KeyValuePair<string, object> data) : base(ApplicationErrorCode.DuplicateKey, message, data)
    {
    }
}
