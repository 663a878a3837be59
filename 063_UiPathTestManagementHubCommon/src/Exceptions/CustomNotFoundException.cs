/*
 * Reports a missing item, always tagged ApplicationErrorCode.ItemNotFound, with optional lookup
 * details copied into Exception.Data by CustomException.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Common.Exceptions;

public class CustomNotFoundException : CustomException
{
    public CustomNotFoundException(string message) : base(ApplicationErrorCode.ItemNotFound, message)
    {
    }

    public CustomNotFoundException(string message, IDictionary<string, object> data) : base(ApplicationErrorCode.ItemNotFound, message, data)
    {
    }

    public CustomNotFoundException(string message, KeyValuePair<string, object> data) : base(ApplicationErrorCode.ItemNotFound, message, data)
    {
    }
}
