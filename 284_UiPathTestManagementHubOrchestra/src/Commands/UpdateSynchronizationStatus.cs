/*
 * Has the same three fields as the create synchronization status command. It changes the
 * incomplete border and the invalidation flag for a batch execution key.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateSynchronizationStatus : CommandBase
{
    public Guid BatchExecutionKey { get; set; }

    public long FirstSynchronizationIncompleteTestSetExecutionId { get; set; }

    public bool Invalidated { get; set; }
}
