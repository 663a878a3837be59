/*
 * Signals a business conflict with an ApplicationErrorCode chosen by the caller. Every constructor
 * forwards to CustomException, which stores the code and copies any extra data into
 * Exception.Data.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Common.Exceptions;

public class BusinessConflictException : CustomException
{
    public BusinessConflictException(ApplicationErrorCode applicationErrorCode, string message) : base(applicationErrorCode, message)
    {
    }
    
    /// <summary>
    /// If the pair's key is null or empty, the base constructor drops the entry instead of adding
    /// it to Data.
    /// </summary>
    public BusinessConflictException(ApplicationErrorCode applicationErrorCode, string message, KeyValuePair<string, object> data) : base(applicationErrorCode, message, data)
    {
    }
    
    public BusinessConflictException(ApplicationErrorCode applicationErrorCode, string message, Dictionary<string, object> data) : base(applicationErrorCode, message, data)
    {
    }
}
