/*
 * Archiving worker: transfer takes a tenant id, while processing takes no tenant.
 */
namespace UiPath.Orchestrator.Retention.Queues.Workers;

public interface IQueueItemArchiver
{
    Task TransferAsync(int tenantId, CancellationToken cancellationToken);

    Task ProcessAsync(CancellationToken cancellationToken);
}
