using System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Attributes;

/// <summary>
/// Marks an action whose calls are written to the audit log, under the given component and action.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public sealed class UiAuditAttribute : Attribute
{
    public AuditComponent Component { get; set; }

    public AuditAction Action { get; set; }
}
