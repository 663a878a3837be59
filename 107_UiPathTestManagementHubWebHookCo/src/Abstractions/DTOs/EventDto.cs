using Newtonsoft.Json;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

/// <summary>
/// Body of every call to a webhook; the invocation service stamps the correlation, tenant, time
/// and event id before sending.
/// </summary>
public class EventDto
{
    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("eventId")]
    public string EventId { get; set; }

    [JsonProperty("timestamp")]
    public DateTime Timestamp { get; set; }

    [JsonProperty("tenantId")]
    public Guid? TenantId { get; set; }

    [JsonProperty("correlationId")]
    public Guid CorrelationId { get; set; }

    public override string ToString() => JsonConvert.SerializeObject(this);
}
