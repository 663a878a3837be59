/*
 * Drains a tenant's queue items into an archive, one queue at a time, for a scheduled background
 * task. ExecuteAsync loops over the queue ids in the task arguments. For each queue,
 * ArchiveQueueAsync loads the retention setting once and then pages through items by ascending Id.
 * For every page it writes the items to the archive (only when the setting's action is Archive),
 * bulk-deletes them from the source and extends the task lease. Each read, write and delete runs
 * in its own unit of work, so a finished page stays committed even if a later page fails. The
 * whole run is skipped when the queue retention workers feature is off.
 */
using System.Data.Entity;
using System.Globalization;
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
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Abstractions.Models;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Retention.Queues.Workers;

[BackgroundTaskHandler(HandlerName)]
public class QueueArchiveRetentionPolicyTaskHandler : ITenantBackgroundTaskHandler<RetentionPolicyTaskArgs, IUiBackgroundTaskRuntimeInfoBase>
{
    public const string HandlerName = nameof(QueueArchiveRetentionPolicyTaskHandler);

    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IQueueRetentionTables _database;
    private readonly BaseRetentionPolicyWriter<QueueItemArchiveRetentionPolicyModel, UiQueueRetentionSetting, UiArchivableQueueItem> _writer;
    private readonly BaseRetentionAuditor<UiQueueRetentionSetting> _auditor;
    private readonly IRetentionAlertPublisher _alertPublisher;
    private readonly IUiFeatureChecker _featureChecker;

    /// <summary>
    /// Batch size and lease extension time come from the queue section of the archiving options,
    /// stored once when the handler is built.
    /// </summary>
    private readonly RetentionArchivingOptions _options;
    private readonly ILogger _logger;

    public QueueArchiveRetentionPolicyTaskHandler(
        IUnitOfWorkManager unitOfWorkManager,
        IQueueRetentionTables database,
        BaseRetentionPolicyWriter<QueueItemArchiveRetentionPolicyModel, UiQueueRetentionSetting, UiArchivableQueueItem> writer,
        BaseRetentionAuditor<UiQueueRetentionSetting> auditor,
        QueueRetentionAlertPublisher alertPublisher,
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

    public async Task<BackgroundTaskResult> ExecuteAsync(RetentionPolicyTaskArgs args, IUiBackgroundTaskRuntimeInfoBase backgroundTask, CancellationToken ct = default)
    {
        // A task without a tenant id cannot be scoped, so it fails with an exception instead of
        // returning a result.
        if (backgroundTask.TenantId is not { } tenantId)
        {
            throw new InvalidOperationException("Operation requires tenant context.");
        }

        // When the feature is disabled the task still returns Ok, with nothing read, archived or
        // deleted.
        if (!await _featureChecker.IsApplicationFeatureEnabledAsync("Queues.RetentionWorkers.Enabled"))
        {
            _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Archiving Task: Skipping execution for Tenant {0}.", tenantId);
            return BackgroundTaskResult.Ok;
        }

        _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Archiving Task: Started execution for Tenant {0}.", tenantId);

        foreach (var queueDefinitionId in args.ResourceIds)
        {
            // A false result means the lease was lost or the work was cancelled, so the remaining
            // queue ids are left unprocessed and the task still returns Ok. Other failures return
            // true, so the next queue is still tried.
            if (!await ArchiveQueueAsync(tenantId, queueDefinitionId, ct))
            {
                break;
            }
        }

        return BackgroundTaskResult.Ok;
    }

    private async Task<bool> ArchiveQueueAsync(int tenantId, long queueDefinitionId, CancellationToken cancellationToken)
    {
        try
        {
            _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Archiving Task: Processing started for Tenant {0}, Queue {1}.", tenantId, queueDefinitionId);

            var retention = await GetRetentionAsync(tenantId, queueDefinitionId);

            // The cursor is the last item of the previous page; null means start from the lowest
            // Id, and a null return means the queue has no items left. With batch size 100 and Ids
            // 1 to 250, the pages are 1-100, 101-200 and 201-250, then an empty page returns null
            // and the loop ends.
            UiArchivableQueueItem? cursor = null;
            do
            {
                cancellationToken.ThrowIfCancellationRequested();
                cursor = await ArchiveBatchAsync(cursor, retention, cancellationToken);

                // The lease is extended by the batch timeout after every page, including the final
                // empty one. If it cannot be extended, processing stops here and reports false so
                // ExecuteAsync skips the rest of the queues.
                if (!await BackgroundTaskExecutionContext.Current.TryExtendLeaseTimeAsync(_options.WriteBatchTimeout, cancellationToken))
                {
                    _logger.WarnFormat(CultureInfo.CurrentCulture, "Retention Archiving Task: Processing suspended for Tenant {0}, Queue {1} because background task lease is no longer valid.", retention.TenantId, retention.QueueDefinitionId);
                    return false;
                }
            } while (cursor != null);

            _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Archiving Task: Processing done for Tenant {0}, Queue {1}.", tenantId, queueDefinitionId);
            return true;
        }
        catch (Exception e)
        {
            _logger.Error(e);
            _logger.ErrorFormat(CultureInfo.CurrentCulture, "Retention Archiving Task: Processing failed for Tenant {0}, Queue {1}.", tenantId, queueDefinitionId);
            // Any failure, cancellation included, is logged and raised as an archive alert for
            // this queue before deciding whether to continue.
            await _alertPublisher.PublishAlertAsync(tenantId, queueDefinitionId, RetentionAction.Archive, e.GetUserFriendlyMessage());

            // Cancellation returns false to stop the whole run; any other exception returns true,
            // so one failing queue does not block the others.
            return e is not OperationCanceledException;
        }
    }

    private async Task<UiArchivableQueueItem?> ArchiveBatchAsync(UiArchivableQueueItem? cursor, UiQueueRetentionSetting retention, CancellationToken cancellationToken)
    {
        var entities = await GetBatchAsync(cursor, retention, cancellationToken);

        // An empty page ends paging for this queue without writing, deleting or auditing.
        if (entities.Count == 0)
        {
            return null;
        }

        // Only an Archive action writes the page out; for any other action the page is still
        // deleted by the cleanup below.
        if (retention.Action == RetentionAction.Archive)
        {
            await WriteBatchAsync(entities, retention, cancellationToken);
        }

        // Deletion follows the write, so items leave the source only after the archive unit of
        // work has completed. A write failure throws before any item of this page is deleted.
        await CleanupBatchAsync(entities, retention);
        // Items are ordered by Id, so the last one carries the highest Id and becomes the lower
        // bound for the next page.
        return entities.Last();
    }

    private Task<List<UiArchivableQueueItem>> GetBatchAsync(UiArchivableQueueItem? cursor, UiQueueRetentionSetting retention, CancellationToken cancellationToken)
    {
        return _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
        {
            // With no cursor the bound is 0, so the first page starts at the smallest Id above 0.
            var minId = cursor?.Id ?? 0;

            // Rows are only read here and later deleted by Id, so no change tracking is kept. The
            // new unit of work keeps this read separate from any ambient one.
            return await _database.ArchivableQueueItems
                .AsNoTracking()
                .Where(x => x.TenantId == retention.TenantId)
                .Where(x => x.QueueDefinitionId == retention.QueueDefinitionId)
                .Where(x => x.Id > minId)
                .OrderBy(x => x.Id)
                .Take(_options.WriteBatchSize)
                .ToListAsync(cancellationToken);
        }, requiresNew: true);
    }

    private async Task WriteBatchAsync(List<UiArchivableQueueItem> entities, UiQueueRetentionSetting retention, CancellationToken cancellationToken)
    {
        _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Archiving Task: Writing {0} items to the archive of Tenant {1}, Queue {2}.", entities.Count, retention.TenantId, retention.QueueDefinitionId);

        await _unitOfWorkManager.WithUnitOfWorkAsync(
            async () =>
            {
                // The writer returns the location the page was written to. The auditor records
                // that location with the setting, and both run in one unit of work.
                var path = await _writer.WriteAsync(retention, entities, cancellationToken);
                await _auditor.AuditArchivingAsync(retention, path);
            });
    }

    private async Task CleanupBatchAsync(IReadOnlyList<UiArchivableQueueItem> entities, UiQueueRetentionSetting retention)
    {
        _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Archiving Task: Deleting {0} items from the source of Tenant {1}, Queue {2}.", entities.Count, retention.TenantId, retention.QueueDefinitionId);

        await _unitOfWorkManager.WithUnitOfWorkAsync(
            async () =>
            {
                // Deletion targets only the Ids in this page, and the cleanup audit runs in the
                // same unit of work.
                await _database.BulkOperations
                    .BulkDeleteAsync<UiArchivableQueueItem>(entities.Select(x => x.Id), new BulkOperationOptions(false, null, false));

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

            // With no stored setting, a bare setting carrying only the tenant and queue ids is
            // used. Its Action keeps whatever default the type gives, and Bucket and
            // QueueDefinition stay null.
            retention ??= new UiQueueRetentionSetting {TenantId = tenantId, QueueDefinitionId = queueDefinitionId};

            return retention;
        });
    }
}
