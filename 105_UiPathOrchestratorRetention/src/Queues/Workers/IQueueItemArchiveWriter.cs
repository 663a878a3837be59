/*
 * Writes a batch of archivable queue items for one retention setting to storage and returns the
 * blob path written.
 */
using UiPath.Orchestrator.Core.Model.Blobs;

namespace UiPath.Orchestrator.Retention.Queues.Workers;

public interface IQueueItemArchiveWriter
{
    Task<BlobFilePath> WriteAsync(UiQueueRetentionSetting retention, IEnumerable<UiArchivableQueueItem> entities, CancellationToken cancellationToken);
}
