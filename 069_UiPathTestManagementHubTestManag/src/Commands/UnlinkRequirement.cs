/*
 * Command pairing an id with a connector requirement id, both written to JSON under their property
 * names.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UnlinkRequirement : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
    [JsonProperty]
    public Guid ConnectorRequirementId { get; set; }
}
