namespace UiPath.Platform.Ledger.SubscriberForwarders.Core;

/// <summary>
/// The envelope in which a forwarder sends one ledger entry to another system; EventContent holds the
/// entry's custom data.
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
