/*
 * Request to create a connector in a project, naming its type and choosing whether to sync
 * requirements, defects, test cases and executions. Every sync flag is false unless it is sent.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateConnectorRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    /// <summary>
    /// The attribute gives no name, so the JSON key is the member name Type rather than a camelCase
    /// key.
    /// </summary>
    [JsonProperty]
    public string Type { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("syncRequirements")]
    public bool SyncRequirements { get; set; }

    [JsonProperty("syncDefects")]
    public bool SyncDefects { get; set; }

    [JsonProperty("syncTestCases")]
    public bool SyncTestCases { get; set; }

    [JsonProperty("syncExecutions")]
    public bool SyncExecutions { get; set; }
}
