/*
 * Carries the arguments each rollback and fail-fast step receives: callback URL, partition id,
 * migration correlation id and tracing ids.
 */
using System;

namespace UiPath.Platform.Partition.Move.Workflow.Steps;

public class BaseArgs
{
    public Uri CallBackUrl { get; set; }

    public Guid PartitionId { get; set; }

    public string MigrationCorrelationId { get; set; }

    public string TracingOperationId { get; set; }

    public string TracingParentOperationId { get; set; }
}
