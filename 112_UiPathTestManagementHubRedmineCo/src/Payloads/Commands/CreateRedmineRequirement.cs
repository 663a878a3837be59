/*
 * Command payload that ties one Redmine id under a given connection to a test management
 * requirement and project; the property names serve as the JSON keys.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;

using System;

using Newtonsoft.Json;

using UiPath.TestManagementHub.Common.Messaging;

public class CreateRedmineRequirement : CommandBase
{
    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public int RedmineId { get; set; }

    [JsonProperty]
    public Guid TmRequirementId { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }
}
