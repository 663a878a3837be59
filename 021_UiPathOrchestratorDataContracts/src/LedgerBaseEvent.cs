using System;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Base of the events that are published, as webhook payloads or ledger entries. The JSON orders
/// keep Type and EventId first and tenant, unit and user last, so a derived event's own
/// properties (and its Timestamp, at Int32.MinValue + 200) fall in between.
/// </summary>
public abstract class LedgerBaseEvent
{
    [JsonProperty(Order = Int32.MinValue)]
    public virtual string Type { get; set; }

    [JsonProperty(Order = Int32.MinValue + 100)]
    public virtual string EventId { get; set; }

    [JsonProperty(Order = Int32.MaxValue - 300)]
    public virtual int? TenantId { get; set; }

    [JsonProperty(Order = Int32.MaxValue - 200)]
    public virtual long? OrganizationUnitId { get; set; }

    [JsonProperty(Order = Int32.MaxValue - 100)]
    public virtual long? UserId { get; set; }

    /// <summary>
    /// The entity that raised the event (for example a job's release), used to narrow the
    /// subscribers; not part of the payload.
    /// </summary>
    [JsonIgnore]
    public virtual long? EventSourceId { get; }
}
