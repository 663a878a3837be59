/*
 * Identifies, by its Guid, the linked test set that a delete command targets.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class DeleteLinkedTestSet : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
