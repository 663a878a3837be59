using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Represents a command to end tenant move step.
/// </summary>
public class EndTenantMove : CommandBase
{
    /// <summary>
    /// Tenant ID.
    /// </summary>
    public Guid TenantId { get; set; }

    /// <summary>
    /// Step state.
    /// </summary>
    public TenantMoveState State { get; set; }
}
