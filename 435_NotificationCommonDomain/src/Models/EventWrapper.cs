/*
 * Envelope for an event: ids, tenant and user keys, and raw string content. CreationTime is not
 * nullable and defaults to DateTime.MinValue.
 */
namespace Notification.Common.Domain.Models;

public class EventWrapper
{
    public string? EventId { get; set; }

    public Guid? CorrelationId { get; set; }

    public string? EventName { get; set; }

    public Guid? TenantKey { get; set; }

    public Guid? UserKey { get; set; }

    public string? EventContent { get; set; }

    public DateTime CreationTime { get; set; }
}
