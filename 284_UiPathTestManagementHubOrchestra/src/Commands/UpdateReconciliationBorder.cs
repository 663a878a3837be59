/*
 * Moves a reconciliation border to a given test set execution id and batch key, and carries the
 * inherited Version bytes.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateReconciliationBorder : VersionedEntityCommand
{
    /// <summary>
    /// All three values, including the inherited Version, are required here, so the command cannot
    /// be built without them.
    /// </summary>
    public UpdateReconciliationBorder(
        long testSetExecutionId,
        Guid batchExecutionKey,
        byte[] version)
    {
        this.TestSetExecutionId = testSetExecutionId;
        this.BatchExecutionKey = batchExecutionKey;
        this.Version = version;
    }

    public long TestSetExecutionId { get; set; }

    public Guid BatchExecutionKey { get; set; }
}
