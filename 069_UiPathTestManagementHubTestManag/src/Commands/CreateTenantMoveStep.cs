using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Represents a command to create tenant move step.
/// </summary>
public class CreateTenantMoveStep : CommandBase
{
    /// <summary>
    /// Tenant move ID.
    /// </summary>
    public Guid TenantMoveId { get; set; }

    /// <summary>
    /// Tenant ID.
    /// </summary>
    public Guid TenantId { get; set; }

    /// <summary>
    /// Step name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Step state.
    /// </summary>
    public string State { get; set; }

    /// <summary>
    /// Step state arguments.
    /// </summary>
    public string Arguments { get; set; }
}
