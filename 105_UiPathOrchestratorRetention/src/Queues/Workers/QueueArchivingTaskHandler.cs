/*
 * Archives and then deletes a tenant's queue items, one queue after another, as a background task
 * handler. ExecuteAsync checks the tenant context and a feature flag, then calls ArchiveQueueAsync
 * for each queue id in the args. For each queue the retention setting is loaded once, and then
 * ArchiveBatchAsync pages through items by ascending Id. GetBatchAsync reads a batch,
 * WriteBatchAsync writes it to the archive and audits the path, and CleanupBatchAsync bulk-deletes
 * the same ids and audits the cleanup. After each batch the task lease is extended, and a lost
 * lease or a cancellation stops all remaining queues.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Abp.Domain.Uow;

using Castle.Core.Logging;

using Microsoft.Extensions.Options;

using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.DataAccess.Comon.Util;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Orchestrator.Retention.Queues.Workers
{
    /// <summary>
    /// The attribute takes HandlerName, so the constant and the attribute value cannot drift apart.
    /// </summary>
    [BackgroundTaskHandler(HandlerName)]
    internal class QueueArchivingTaskHandler : ITenantBackgroundTaskHandler<QueueArchivingTaskArgs, IUiBackgroundTaskRuntimeInfoBase>
    {
        public const string HandlerName = "QueueArchivingTaskHandler";

        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IQueueRetentionDatabase _database;
        private readonly IQueueItemArchiveWriter _writer;
        private readonly IQueueRetentionAuditor _auditor;
        private readonly IQueueRetentionAlertPublisher _alertPublisher;
        private readonly IUiFeatureChecker _featureChecker;
        private readonly RetentionArchivingOptions _options;
        private readonly ILogger _logger;

        public QueueArchivingTaskHandler(
            IUnitOfWorkManager unitOfWorkManager,
            IQueueRetentionDatabase database,
            IQueueItemArchiveWriter writer,
            IQueueRetentionAuditor auditor,
            IQueueRetentionAlertPublisher alertPublisher,
            IOptionsMonitor<RetentionArchivingOptions> options,
            IUiFeatureChecker featureChecker,
            ILogger logger)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _database = database;
            _writer = writer;
            _auditor = auditor;
            _alertPublisher = alertPublisher;
            _featureChecker = featureChecker;
            _options = options.GetQueuesOptions();
            _logger = logger;
        }

        /// <summary>
        /// Returns Ok on every path that does not throw: when the feature is off, when all queues
        /// finish, and when a queue stops early. The failures of single queues show up only as logs
        /// and alerts from ArchiveQueueAsync.
        /// </summary>
        public async Task<BackgroundTaskResult> ExecuteAsync(QueueArchivingTaskArgs args, IUiBackgroundTaskRuntimeInfoBase backgroundTask, CancellationToken ct = default)
        {
            // A null TenantId fails the pattern and throws, because the tenant id is needed for
            // the retention fallback, the logs and the alerts.
            if (backgroundTask.TenantId is not int tenantId)
            {
                throw new InvalidOperationException("Operation requires tenant context.");
            }

            if (!await _featureChecker.IsApplicationFeatureEnabledAsync("Features.QueuesDataArchivingPhase2.Enabled"))
            {
                _logger.InfoFormat("Retention Archiving Task: Skipping execution for Tenant {0}.", tenantId);
                return BackgroundTaskResult.Ok;
            }

            _logger.InfoFormat("Retention Archiving Task: Started execution for Tenant {0}.", tenantId);

            // Queues run in the order given. A false result (lease lost or cancelled) skips all
            // later queues, while any other failure returns true and moves on.
            foreach (var queueDefinitionId in args.QueueDefinitionIds)
            {
                var archived = await ArchiveQueueAsync(tenantId, queueDefinitionId, ct);
                if (!archived)
                {
                    // Stop archiving, because the lease has expired or the task was cancelled.
                    break;
                }
            }

            return BackgroundTaskResult.Ok;
        }

        /// <summary>
        /// Returns true when the queue finished or failed with any exception other than
        /// OperationCanceledException. Returns false when the lease could not be extended or a
        /// cancellation was requested. Every exception from loading, reading, writing or deleting
        /// is caught here.
        /// </summary>
        private async Task<bool> ArchiveQueueAsync(int tenantId, long queueDefinitionId, CancellationToken cancellationToken)
        {
            try
            {
                _logger.InfoFormat("Retention Archiving Task: Processing started for Tenant {0}, Queue {1}.", tenantId, queueDefinitionId);

                var retention = await GetRetentionAsync(tenantId, queueDefinitionId);

                // Null means start at the first item. ArchiveBatchAsync returns null again once a
                // read comes back empty, which ends the loop.
                UiArchivableQueueItem cursor = null;

                do
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    cursor = await ArchiveBatchAsync(cursor, retention, cancellationToken);

                    // The lease is extended by WriteBatchTimeout (five minutes by default) after
                    // every batch, including the final empty read. If extension fails, the method
                    // returns false with the queue unfinished, and batches already cleaned up stay
                    // cleaned up.
                    var extended = await BackgroundTaskExecutionContext.Current.TryExtendLeaseTimeAsync(_options.WriteBatchTimeout, cancellationToken);
                    if (!extended)
                    {
                        _logger.WarnFormat("Retention Archiving Task: Processing suspended for Tenant {0}, Queue {1} because background task lease is no longer valid.", retention.TenantId, retention.QueueDefinitionId);
                        return false;
                    }
                }
                while (cursor != null);

                _logger.InfoFormat("Retention Archiving Task: Processing done for Tenant {0}, Queue {1}.", tenantId, queueDefinitionId);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                _logger.ErrorFormat("Retention Archiving Task: Processing failed for Tenant {0}, Queue {1}.", tenantId, queueDefinitionId);

                // Published for every caught exception, cancellation included, always with the
                // Archive action regardless of the setting's own Action.
                await _alertPublisher.PublishAlertAsync(tenantId, queueDefinitionId, RetentionAction.Archive);

                // Continue with the next queue unless the task was cancelled.
                return ex is not OperationCanceledException;
            }
        }

        /// <summary>
        /// Returns the last item as the next cursor, or null when nothing is left. Items are
        /// written only when the action is Archive, but cleanup runs for every non-empty batch, so
        /// under any other action they are deleted without being written. The write comes first, so
        /// if it throws, the batch is not deleted.
        /// </summary>
        private async Task<UiArchivableQueueItem> ArchiveBatchAsync(UiArchivableQueueItem cursor, UiQueueRetentionSetting retention, CancellationToken cancellationToken)
        {
            var entities = await GetBatchAsync(cursor, retention, cancellationToken);
            if (entities.Count == 0)
            {
                return null;
            }

            if (retention.Action == RetentionAction.Archive)
            {
                await WriteBatchAsync(entities, retention, cancellationToken);
            }

            await CleanupBatchAsync(entities, retention);

            return entities[^1];
        }

        /// <summary>
        /// Keyset paging reads up to WriteBatchSize items with Id above the cursor, ordered by Id.
        /// With size 1000 and ids 5..2004, the first read (minId 0) returns 5..1004 and the next
        /// returns 1005..2004. A third read is empty and ends the loop.
        /// </summary>
        private Task<List<UiArchivableQueueItem>> GetBatchAsync(UiArchivableQueueItem cursor, UiQueueRetentionSetting retention, CancellationToken cancellationToken)
        {
            return _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                var minId = cursor?.Id ?? 0;

                var entities = await _database.ArchivableQueueItems
                    .AsNoTracking()
                    .Where(x => x.TenantId == retention.TenantId)
                    .Where(x => x.QueueDefinitionId == retention.QueueDefinitionId)
                    .Where(x => x.Id > minId)
                    .OrderBy(x => x.Id)
                    .Take(_options.WriteBatchSize)
                    .ToListAsync(cancellationToken);

                return entities;
            });
        }

        private async Task WriteBatchAsync(List<UiArchivableQueueItem> entities, UiQueueRetentionSetting retention, CancellationToken cancellationToken)
        {
            _logger.InfoFormat("Retention Archiving Task: Writing {0} items to the archive of Tenant {1}, Queue {2}.", entities.Count, retention.TenantId, retention.QueueDefinitionId);
            // Writing and its audit share one WithUnitOfWorkAsync call, and the deletion with its
            // audit uses a separate one.
            await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                var path = await _writer.WriteAsync(retention, entities, cancellationToken);

                await _auditor.AuditArchivingAsync(retention, path);
            });
        }

        private async Task CleanupBatchAsync(IReadOnlyList<UiArchivableQueueItem> entities, UiQueueRetentionSetting retention)
        {
            _logger.InfoFormat("Retention Archiving Task: Deleting {0} items from the source of Tenant {1}, Queue {2}.", entities.Count, retention.TenantId, retention.QueueDefinitionId);
            await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                await _database.BulkOperations.BulkDeleteAsync<UiArchivableQueueItem>(entities.Select(x => x.Id), new BulkOperationOptions(false));

                await _auditor.AuditCleanupAsync(retention);
            });
        }

        private Task<UiQueueRetentionSetting> GetRetentionAsync(int tenantId, long queueDefinitionId)
        {
            return _unitOfWorkManager.ExecuteInReadScope(async () =>
            {
                var entity = await _database.QueueRetentionSettings
                    .AsNoTracking()
                    .Include(x => x.Bucket)
                    .Include(x => x.QueueDefinition)
                    .Where(x => x.QueueDefinitionId == queueDefinitionId)
                    .FirstOrDefaultAsync();

                // With no setting row for the queue, a setting holding only the tenant and queue
                // ids is used; its Action, Bucket and QueueDefinition stay at their defaults.
                return entity ?? new UiQueueRetentionSetting
                {
                    TenantId = tenantId,
                    QueueDefinitionId = queueDefinitionId
                };
            });
        }
    }
}
