/*
 * Command updating a tenant decommission audit entry by id, setting its operation status and an
 * optional end time.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTenantDecommissionAudit : CommandBase
{
    public Guid Id { get; set; }
    public DateTime? OperationEnd { get; set; }
    public TenantDecommissionOperationStatus OperationStatus { get; set; }
}
