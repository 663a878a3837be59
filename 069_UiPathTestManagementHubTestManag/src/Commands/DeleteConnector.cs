/*
 * Command naming a connector to delete by Id, together with its Type string.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class DeleteConnector : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
    [JsonProperty]
    public string Type { get; set; }
}
