/*
 * Records the time at which reconciliation was initialized.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateReconciliationInitialized : CommandBase
{
    /// <summary>
    /// The caller supplies the start time, and it becomes InitializedAt unchanged.
    /// </summary>
    public UpdateReconciliationInitialized(DateTime startTime)
    {
        InitializedAt = startTime;
    }

    public DateTime InitializedAt { get; set; }
}
