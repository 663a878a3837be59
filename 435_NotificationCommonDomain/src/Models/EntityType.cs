/*
 * Configuration shape for an entity type: a URL template, property names, request type and
 * payload. It also lists the events that trigger entity sync, each paired with an add or delete
 * operation.
 */
namespace Notification.Common.Domain.Models;

public class EntityType
{
    public string? Type { get; set; }
    public string? UrlTemplate { get; set; }
    public string? ProjectionProperty { get; set; }
    public string? PublicationPayloadProperty { get; set; }
    public string? RequestType { get; set; }
    public string? Payload { get; set; }
    public List<EventMapDto>? EntitySyncEvents { get; set; }
}

public class EventMapDto
{
    public string? EventName { get; set; }
    public EntitySyncOperation Operation { get; set; }
}
