/*
 * Event message ending a tenant decommission operation, carrying tenant and organization ids, a
 * callback URL string, the nullable deletion time, operation id and end time, and the status and
 * type enums.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;


public class TenantDecommissionFinished : EventBase
{
    public Guid TenantId { get; set; }

    public string CallbackUrl { get; set; }

    public Guid OrganizationId { get; set; }

    public DateTime? DeletionTime { get; set; }

    public Guid? OperationId { get; set; }

    /// <summary>
    /// OperationEnd is the one field that TenantDecommissionStarted lacks.
    /// </summary>
    public DateTime? OperationEnd { get; set; }

    public TenantDecommissionOperationStatus OperationStatus { get; set; }

    public TenantDecommissionOperationType OperationType { get; set; }
}
