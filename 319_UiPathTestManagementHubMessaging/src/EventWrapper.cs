/*
 * Carries one event's id, name, correlation, tenant and content string; ToString prints everything
 * except EventContent, so log lines leave out the payload.
 */
using System;

namespace UiPath.TestManagementHub.Messaging.Abstractions;

public class EventWrapper
{
    public string EventId { get; set; }
    public string EventName { get; set; }
    public Guid CorrelationId { get; set; }
    public Guid TenantKey { get; set; }
    public string EventContent { get; set; }

    public override string ToString()
    {
        return $"EventId: {EventId}, EventName: {EventName}, CorrelationId: {CorrelationId}, TenantKey: {TenantKey}";
    }
}
