/*
 * Command setting a connector's sync switches for requirements, defects, test cases and
 * executions, tagged with an UpdateMode that tells which kind of configuration change led to it;
 * JsonProperty fixes every JSON key in camelCase.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateConnectorCapabilities : CommandBase
{
    [JsonProperty("id")]
    public Guid Id { get; set; }


    [JsonProperty("updateMode")]
    public UpdateMode UpdateMode { get; set; }

    [JsonProperty("syncRequirements")]
    public bool SyncRequirements { get; set; }

    [JsonProperty("syncDefects")]
    public bool SyncDefects { get; set; }

    [JsonProperty("syncTestCases")]
    public bool SyncTestCases { get; set; }

    [JsonProperty("syncExecutions")]
    public bool SyncExecutions { get; set; }
}
