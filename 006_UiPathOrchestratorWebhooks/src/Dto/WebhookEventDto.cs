/*
 * Base for webhook event payloads, serialized with the default naming strategy so property names
 * keep their declared casing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.ComponentModel.DataAnnotations;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Webhooks.Dto;

[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
public abstract class WebhookEventDto : LedgerBaseEvent, IWebhookEvent
{
    /// <summary>
    /// A very low order value sorts Timestamp ahead of properties with default ordering in the JSON
    /// output.
    /// </summary>
    [JsonProperty(Order = int.MinValue + 200)]
    [Required]
    public virtual DateTime Timestamp { get; set; }

    public override string ToString()
    {
        return Type + " (" + EventId + ")";
    }

    /// <summary>
    /// Overwrites Type on this same instance and returns it, rather than creating a copy.
    /// </summary>
    public virtual WebhookEventDto CreateEventDto(string eventType)
    {
        Type = eventType;
        return this;
    }
}
