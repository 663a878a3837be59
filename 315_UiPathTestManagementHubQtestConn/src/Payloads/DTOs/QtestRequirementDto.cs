/*
 * Stored link between a qTest requirement, given by int id and URL, and a hub requirement under
 * one connection.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

public class QtestRequirementDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public int QtestId { get; set; }

    [JsonProperty]
    public Guid TmRequirementId { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }

    [JsonProperty]
    public string QtestRequirementUrl { get; set; }

    /// <summary>
    /// Serializes all six properties as JSON, since this type holds no credentials.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
