using System;

namespace UiPath.Orchestrator.Application.Attributes;

/// <summary>
/// Marks a controller or action that works in a folder (organization unit), given by the caller.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
public sealed class RequireOrganizationUnitAttribute : Attribute
{
}
