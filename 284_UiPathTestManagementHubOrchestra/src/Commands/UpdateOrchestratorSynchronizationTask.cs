/*
 * Changes a synchronization task, found by its numeric id, to one of the states NEW, IN_PROGRESS
 * or COMPLETED, and stamps a last updated time.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateOrchestratorSynchronizationTask : CommandBase
{
    public long TaskId { get; set; }

    public OrchestratorSynchronizationTaskStatus Status { get; set; }

    public DateTime LastUpdated { get; set; }
}
