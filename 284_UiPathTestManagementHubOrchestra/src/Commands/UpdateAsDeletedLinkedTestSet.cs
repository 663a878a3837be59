/*
 * Marks a linked test set as deleted. The deletion time may be null, and the fields serialize
 * under the names id, isDeleted and deletionTime.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateAsDeletedLinkedTestSet : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty("isDeleted")]
    public bool IsDeleted { get; set; }

    [JsonProperty("deletionTime")]
    public DateTime? DeletionTime { get; set; }
}
