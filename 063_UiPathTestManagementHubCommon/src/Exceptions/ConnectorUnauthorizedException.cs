/*
 * Marks an unauthorized connector call, always with ApplicationErrorCode.ConnectorUnauthorized.
 * The given dictionary is copied into Exception.Data through CustomException, and a null
 * dictionary adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UiPath.TestManagementHub.Common.Exceptions;

[Serializable]
public class ConnectorUnauthorizedException : CustomException
{
    public ConnectorUnauthorizedException(string message, IDictionary<string, object> data) : base(ApplicationErrorCode.ConnectorUnauthorized, message, data)
    {
    }
    
    public ConnectorUnauthorizedException(string message, Exception innerException, IDictionary<string, object> data) 
        : base(ApplicationErrorCode.ConnectorUnauthorized, message, innerException, data)
    {
    }

    /// <summary>
    /// Used when the exception is rebuilt from SerializationInfo; it hands info and context
    /// straight to the base.
    /// </summary>
    protected ConnectorUnauthorizedException
        (SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
