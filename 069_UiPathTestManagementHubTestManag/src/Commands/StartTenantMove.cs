/*
 * Command starting a tenant move that names the tenant, the operation id and whether this side
 * plays Source or Target.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class StartTenantMove : CommandBase
{
    public Guid TenantId { get; set; }
    
    public Guid OperationId { get; set; }
    
    public TenantMoveRole Role { get; set; }
}
