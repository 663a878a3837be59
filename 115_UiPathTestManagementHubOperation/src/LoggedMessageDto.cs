/*
 * Holds a logged message for JSON via Newtonsoft.Json: its serialized body and type name, plus
 * correlation, optional entity and timestamp.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Operations.Abstractions.DTOs;

public class LoggedMessageDto
{
    [JsonProperty("correlationId")]
    public Guid CorrelationId { get; set; }

    [JsonProperty("entityId")]
    public Guid? EntityId { get; set; }

    /// <summary>
    /// With no name given, the JSON key stays "Timestamp" rather than camelCase like the other
    /// keys.
    /// </summary>
    [JsonProperty]
    public DateTime Timestamp { get; set; }

    [JsonProperty("serializedMessage")]
    public string SerializedMessage { get; set; }

    [JsonProperty("messageType")]
    public string MessageType { get; set; }
}
