/*
 * Removes a tenant's queue items under a deletion retention policy, one queue at a time, for a
 * scheduled background task. ExecuteAsync walks the queue ids in the task arguments. For each
 * queue the setting is loaded once, falling back to the configured default policy, and items are
 * paged by ascending Id. Each page is optionally written out, audited, then bulk-deleted, and the
 * task lease is extended before the next page. Reads, writes and deletes each run in their own
 * unit of work, so completed pages stay committed if a later one fails.
 */
using System.Data.Entity;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.DataAccess.Comon.Util;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Abstractions.Models;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Retention.Queues.Workers;

[BackgroundTaskHandler(HandlerName)]
public class QueueDeleteRetentionPolicyTaskHandler : ITenantBackgroundTaskHandler<RetentionPolicyTaskArgs, IUiBackgroundTaskRuntimeInfoBase>
{
    public const string HandlerName = nameof(QueueDeleteRetentionPolicyTaskHandler);

    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IQueueRetentionTables _database;
    private readonly BaseRetentionPolicyWriter<QueueItemDeleteRetentionPolicyModel, UiQueueRetentionSetting, UiDeletableQueueItem> _writer;
    private readonly BaseRetentionAuditor<UiQueueRetentionSetting> _auditor;
    private readonly IRetentionAlertPublisher _alertPublisher;

    /// <summary>
    /// Deletion options give the page size and lease extension time; policy options supply the
    /// default setting used when a queue has none stored.
    /// </summary>
    private readonly RetentionDeletionOptions _deletionOptions;
    private readonly QueueRetentionPolicyOptions _policyOptions;
    private readonly ILogger _logger;

    public QueueDeleteRetentionPolicyTaskHandler(
        IUnitOfWorkManager unitOfWorkManager,
        IQueueRetentionTables database,
        BaseRetentionPolicyWriter<QueueItemDeleteRetentionPolicyModel, UiQueueRetentionSetting, UiDeletableQueueItem> writer,
        BaseRetentionAuditor<UiQueueRetentionSetting> auditor,
        QueueRetentionAlertPublisher alertPublisher,
        IOptionsMonitor<RetentionDeletionOptions> deletionOptions,
        IOptionsMonitor<QueueRetentionPolicyOptions> policyOptions,
        ILogger logger)
    {
        _unitOfWorkManager = unitOfWorkManager;
        _database = database;
        _writer = writer;
        _auditor = auditor;
        _alertPublisher = alertPublisher;
        _deletionOptions = deletionOptions.GetQueuesOptions();
        _policyOptions = policyOptions.GetQueuesOptions();
        _logger = logger;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(RetentionPolicyTaskArgs args, IUiBackgroundTaskRuntimeInfoBase backgroundTask, CancellationToken ct = default)
    {
        // Without a tenant id the task throws instead of returning a result, since every query and
        // alert is keyed by tenant.
        if (backgroundTask.TenantId is not { } tenantId)
        {
            throw new InvalidOperationException("Operation requires tenant context.");
        }

        _logger.InfoFormat("Retention Deletion Task: Started execution for Tenant {0}.", tenantId);

        foreach (var queueDefinitionId in args.ResourceIds)
        {
            // False means the lease was lost or the run was cancelled, and the remaining queues
            // are skipped; the task still returns Ok.
            if (!await ApplyDeleteRetentionPolicy(tenantId, queueDefinitionId, ct))
            {
                break;
            }
        }

        return BackgroundTaskResult.Ok;
    }

    private async Task<bool> ApplyDeleteRetentionPolicy(int tenantId, long queueDefinitionId, CancellationToken cancellationToken)
    {
        try
        {
            _logger.InfoFormat("Retention Deletion Task: Processing started for Tenant {0}, Queue {1}.", tenantId, queueDefinitionId);

            var retention = await GetRetentionAsync(tenantId, queueDefinitionId);

            // Each page starts after the Id of the previous page's last item, and a null cursor
            // ends the loop. With batch size 500 and 1200 items, the pages hold 500, 500 and 200
            // items, then an empty read returns null.
            UiDeletableQueueItem? cursor = null;
            do
            {
                cancellationToken.ThrowIfCancellationRequested();
                cursor = await BatchApplyDeleteRetentionPolicyAsync(cursor, retention, cancellationToken);

                // The lease is extended after each page, the final empty one included. When
                // extension fails, processing stops and reports false so no further queues are
                // handled.
                if (!await BackgroundTaskExecutionContext.Current.TryExtendLeaseTimeAsync(_deletionOptions.WriteBatchTimeout, cancellationToken))
                {
                    _logger.WarnFormat("Retention Deletion Task: Processing suspended for Tenant {0}, Queue {1} because background task lease is no longer valid.", retention.TenantId, retention.QueueDefinitionId);
                    return false;
                }
            } while (cursor != null);

            _logger.InfoFormat("Retention Deletion Task: Processing done for Tenant {0}, Queue {1}.", tenantId, queueDefinitionId);
            return true;
        }
        catch (Exception e)
        {
            _logger.Error(e);
            _logger.ErrorFormat("Retention Deletion Task: Processing failed for Tenant {0}, Queue {1}.", tenantId, queueDefinitionId);
            await _alertPublisher.PublishAlertAsync(tenantId, queueDefinitionId, RetentionAction.Delete, e.GetUserFriendlyMessage());

            // Every failure raises a delete alert; only cancellation returns false to halt the
            // run, while other errors let the next queue proceed.
            return e is not OperationCanceledException;
        }
    }

    private async Task<UiDeletableQueueItem?> BatchApplyDeleteRetentionPolicyAsync(UiDeletableQueueItem? cursor, UiQueueRetentionSetting retention, CancellationToken cancellationToken)
    {
        var entities = await GetBatchAsync(cursor, retention, cancellationToken);

        // No items left means nothing to write, audit or delete, and returning null ends the
        // paging loop.
        if (entities.Count == 0)
        {
            return null;
        }

        // Writing and auditing come before the delete, so a failure there throws before this page
        // is removed from the source.
        await WriteBatchAsync(entities, retention, cancellationToken);
        await CleanupBatchAsync(entities, retention);

        // The highest Id of the page, since items are ordered by Id, becomes the lower bound for
        // the next read.
        return entities.Last();
    }

    private Task<List<UiDeletableQueueItem>> GetBatchAsync(UiDeletableQueueItem? cursor, UiQueueRetentionSetting retention, CancellationToken cancellationToken)
    {
        return _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
        {
            // With no cursor the bound is 0, so the first page starts at the smallest Id above it.
            // The new unit of work keeps each read separate from any ambient one.
            var minId = cursor?.Id ?? 0;

            return await _database.DeletableQueueItems
                .AsNoTracking()
                .Where(x => x.TenantId == retention.TenantId)
                .Where(x => x.QueueDefinitionId == retention.QueueDefinitionId)
                .Where(x => x.Id > minId)
                .OrderBy(x => x.Id)
                .Take(_deletionOptions.WriteBatchSize)
                .ToListAsync(cancellationToken);
        }, requiresNew: true);
    }

    private async Task WriteBatchAsync(List<UiDeletableQueueItem> entities, UiQueueRetentionSetting retention, CancellationToken cancellationToken)
    {
        _logger.InfoFormat("Retention Deletion Task: Writing {0} items to the deletion archive of Tenant {1}, Queue {2}.", entities.Count, retention.TenantId, retention.QueueDefinitionId);

        await _unitOfWorkManager.WithUnitOfWorkAsync(
            async () =>
            {
                // Items are written only for queue definitions that enforce unique references, and
                // a null QueueDefinition also skips the write. The deletion audit below runs for
                // every page either way.
                if (retention.QueueDefinition is {EnforceUniqueReference: true})
                {
                    await _writer.WriteAsync(retention, entities, cancellationToken);
                }

                await _auditor.AuditDeletionAsync(retention);
            });
    }

    private async Task CleanupBatchAsync(IReadOnlyList<UiDeletableQueueItem> entities, UiQueueRetentionSetting retention)
    {
        _logger.InfoFormat("Retention Deletion Task: Deleting {0} items from the source of Tenant {1}, Queue {2}.", entities.Count, retention.TenantId, retention.QueueDefinitionId);

        await _unitOfWorkManager.WithUnitOfWorkAsync(
            async () =>
            {
                // Only the Ids of this page are deleted, and the cleanup audit shares the same
                // unit of work.
                await _database.BulkOperations
                    .BulkDeleteAsync<UiDeletableQueueItem>(entities.Select(x => x.Id), new BulkOperationOptions(false, null, false));

                await _auditor.AuditCleanupAsync(retention);
            });
    }

    private Task<UiQueueRetentionSetting> GetRetentionAsync(int tenantId, long queueDefinitionId)
    {
        return _unitOfWorkManager.ExecuteInReadScope(async () =>
        {
            var retention = await _database.QueueRetentionSettings
                .AsNoTracking()
                .Include(x => x.Bucket)
                .Include(x => x.QueueDefinition)
                .Where(x => x.QueueDefinitionId == queueDefinitionId)
                .FirstOrDefaultAsync();

            // A queue with no stored setting gets the default policy from options, stamped with
            // this tenant and queue id.
            if (retention == null)
            {
                retention = _policyOptions.GetDefaultPolicy();
                retention.TenantId = tenantId;
                retention.QueueDefinitionId = queueDefinitionId;
                // The queue definition is loaded here because the Include above applies only to
                // stored settings. The unique-reference check in WriteBatchAsync reads it, and it
                // stays null if no definition has this id.
                retention.QueueDefinition = await _database.QueueDefinitions
                    .FirstOrDefaultAsync(x => x.Id == queueDefinitionId);
            }

            return retention;
        });
    }
}
