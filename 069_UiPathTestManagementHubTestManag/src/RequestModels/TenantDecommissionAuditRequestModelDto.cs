/*
 * Tenant decommission audit criteria in which every field is nullable, so each can be left unset;
 * it carries no paging.
 */
using System;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TenantDecommissionAuditRequestModelDto
{
    public Guid? TenantId { get; set; }

    public Guid? OrganizationId { get; set; }

    public Guid? OperationId { get; set; }

    public TenantDecommissionOperationStatus? OperationStatus { get; set; }

    public TenantDecommissionOperationType? OperationType { get; set; }
}
