/*
 * Identifies, by its numeric id, the synchronization task that a delete command targets.
 */
using UiPath.TestManagementHub.Common.Messaging;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class DeleteOrchestratorSynchronizationTask : CommandBase
{
    [JsonProperty]
    public long TaskId { get; set; }
}
