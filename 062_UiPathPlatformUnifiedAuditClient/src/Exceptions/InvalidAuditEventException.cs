/*
 * Exception that carries a list of validation error messages for an audit event.
 */
using System;
using System.Collections.Generic;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Entities;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Exceptions;

public class InvalidAuditEventException : Exception
{
    /// <summary>
    /// A single message becomes a one-element ValidationErrors list, so callers can always read the
    /// errors as a sequence.
    /// </summary>
    public InvalidAuditEventException(string message)
    {
        ValidationErrors = new []{ message };
    }

    public InvalidAuditEventException(IEnumerable<string> validationErrors)
    {
        ValidationErrors = validationErrors;
    }

    public IEnumerable<string> ValidationErrors { get; private set; }
}
