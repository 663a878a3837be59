/*
 * Event message pairing a TenantId with the DateTime its maintenance started.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class MaintenanceEnding : EventBase
{
    public Guid TenantId { get; set; }

    public DateTime MaintenanceStart { get; set; }
}
