/*
 * Command that links a qTest requirement, by its int id and URL, to a hub requirement and project
 * under one connection. Its fields mirror QtestRequirementDto.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

public class CreateQtestRequirement : UiPath.TestManagementHub.Common.Messaging.CommandBase
{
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
}
