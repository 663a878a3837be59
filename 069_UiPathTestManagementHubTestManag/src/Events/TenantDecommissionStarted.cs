/*
 * Event message starting a tenant decommission operation, with the same fields as
 * TenantDecommissionFinished except OperationEnd. DeletionTime and OperationId are nullable, so
 * either can be left unset.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TenantDecommissionStarted : EventBase
{
    public Guid TenantId { get; set; }

    public string CallbackUrl { get; set; }

    public Guid OrganizationId { get; set; }

    public DateTime? DeletionTime { get; set; }

    public Guid? OperationId { get; set; }

    public TenantDecommissionOperationStatus OperationStatus { get; set; }

    public TenantDecommissionOperationType OperationType { get; set; }
}
