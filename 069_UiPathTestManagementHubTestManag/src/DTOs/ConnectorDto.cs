/*
 * Describes a configured connector within a project, with its name, description, type and
 * capabilities. The type appears twice, once as a plain string and once as a full
 * ConnectorTypeDto.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Connectors.ConnectorContract;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class ConnectorDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("typeAsString")]
    public string TypeAsString { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("type")]
    public ConnectorTypeDto Type { get; set; }

    /// <summary>
    /// Comes from the connector contract and is carried here separately from the capabilities held
    /// on Type.
    /// </summary>
    [JsonProperty("capabilities")]
    public Capabilities Capabilities { get; set; }
}
