/*
 * Holds the values for creating a synchronization status record: a batch execution key, the first
 * test set execution id whose synchronization is incomplete, and an invalidation flag.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class CreateSynchronizationStatus : CommandBase
{
    public Guid BatchExecutionKey { get; set; }

    public long FirstSynchronizationIncompleteTestSetExecutionId { get; set; }

    public bool Invalidated { get; set; }
}
