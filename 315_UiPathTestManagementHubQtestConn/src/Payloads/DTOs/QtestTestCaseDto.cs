/*
 * Stored link between a qTest test case, given by int id, and a hub test case, plus an optional
 * automation id.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

public class QtestTestCaseDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public int QtestId { get; set; }

    [JsonProperty]
    public Guid TmTestCaseId { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }

    /// <summary>
    /// Null when no automation is linked. It is serialized under the camelCase key "automationId",
    /// while the other properties keep their property names.
    /// </summary>
    [JsonProperty("automationId")]
    public Guid? AutomationId { get; set; }

    public override string ToString()
    {
        // Serializes every property, including a null AutomationId, as JSON.
        return JsonConvert.SerializeObject(this);
    }
}
