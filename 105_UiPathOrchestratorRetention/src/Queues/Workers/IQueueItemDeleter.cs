/*
 * Deletion worker with the same per-tenant transfer and tenant-free processing steps.
 */
namespace UiPath.Orchestrator.Retention.Queues.Workers;

public interface IQueueItemDeleter
{
    Task TransferAsync(int tenantId, CancellationToken cancellationToken);

    Task ProcessAsync(CancellationToken cancellationToken);
}
