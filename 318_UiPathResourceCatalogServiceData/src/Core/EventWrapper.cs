namespace UiPath.ResourceCatalogService.Core;

/// <summary>
/// The envelope of a ledger event as forwarded to the catalog; EventContent holds the entity as JSON.
/// </summary>
public class EventWrapper
{
    public string EventId { get; set; }

    public string EventName { get; set; }

    public Guid? CorrelationId { get; set; }

    public Guid? TenantKey { get; set; }

    public Guid? UserKey { get; set; }

    public string EventContent { get; set; }

    public DateTime CreationTime { get; set; }
}
