/*
 * Runs a tenant background task that removes each listed release's completed archivable jobs in
 * batches. Jobs are archived and audited first, and their execution media deleted from tenant
 * storage, when the release's retention action is Archive. ExecuteAsync checks a feature flag and
 * walks the release ids in order. ArchiveReleaseAsync pages through jobs with an id cursor and
 * extends the task lease after every batch. Each batch's read, write with audit, and delete with
 * audit run in separate units of work. A failing release publishes an alert, and a cancellation or
 * lost lease stops the remaining releases.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.DataAccess.Comon.Util;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Abstractions.Models;
using UiPath.Orchestrator.Retention.Orchestrator.Retention.Core.Releases.Models;
using UiPath.Orchestrator.Storage;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Retention.Releases.Workers;

[BackgroundTaskHandler(HandlerName)]
public class ReleaseArchiveRetentionPolicyTaskHandler : ITenantBackgroundTaskHandler<RetentionPolicyTaskArgs, IUiBackgroundTaskRuntimeInfoBase>
{
    /// <summary>
    /// Registered through the attribute above, so renaming the class changes the name the handler
    /// is registered under.
    /// </summary>
    public const string HandlerName = nameof(ReleaseArchiveRetentionPolicyTaskHandler);
    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IReleaseRetentionTables _database;
    private readonly BaseRetentionPolicyWriter<JobArchiveRetentionPolicyModel, UiReleaseRetentionSetting, UiArchivableJob> _writer;
    private readonly BaseRetentionAuditor<UiReleaseRetentionSetting> _auditor;
    private readonly IRetentionAlertPublisher _alertPublisher;
    private readonly IUiFeatureChecker _featureChecker;
    private readonly RetentionArchivingOptions _options;
    private readonly IStorageManager _storageManager;
    private readonly ILogger _logger;

    public ReleaseArchiveRetentionPolicyTaskHandler(
        IUnitOfWorkManager unitOfWorkManager,
        IReleaseRetentionTables database,
        BaseRetentionPolicyWriter<JobArchiveRetentionPolicyModel, UiReleaseRetentionSetting, UiArchivableJob> writer,
        BaseRetentionAuditor<UiReleaseRetentionSetting> auditor,
        ReleaseRetentionAlertPublisher alertPublisher,
        IOptionsMonitor<RetentionArchivingOptions> options,
        IUiFeatureChecker featureChecker,
        IStorageManager storageManager,
        ILogger logger)
    {
        _unitOfWorkManager = unitOfWorkManager;
        _database = database;
        _writer = writer;
        _auditor = auditor;
        _alertPublisher = alertPublisher;
        _featureChecker = featureChecker;
        _options = options.GetReleasesOptions();
        _storageManager = storageManager;
        _logger = logger;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(
        RetentionPolicyTaskArgs args,
        IUiBackgroundTaskRuntimeInfoBase backgroundTask,
        CancellationToken ct = default)
    {
        // Without a tenant id the task throws before any data access instead of running unscoped.
        var tenantId = backgroundTask.TenantId ?? throw new InvalidOperationException("Operation requires tenant context.");
        var isFeatureFlagActive = await _featureChecker.IsReleaseRetentionFeaturePhaseTwoActive();
        // With the flag off the task still reports Ok, so nothing is read or deleted and the run
        // counts as successful.
        if (!isFeatureFlagActive)
        {
            _logger.InfoFormat(CultureInfo.CurrentCulture,
                "Retention Archiving Task: Skipping execution for Tenant {0}.", tenantId);
            return BackgroundTaskResult.Ok;
        }
        _logger.InfoFormat(CultureInfo.CurrentCulture,
            "Retention Archiving Task: Started execution for Tenant {0}.", tenantId);

        // Releases are handled one at a time in argument order, so a long release delays every
        // later one.
        foreach (var releaseId in args.ResourceIds)
        {
            var ret = await ArchiveReleaseAsync(tenantId, releaseId, ct);
            if (!ret)
            {
                // A false result means the lease was lost or the work was cancelled, so the rest
                // of the list is left for a later run; ordinary failures return true and the loop
                // moves on.
                break;
            }
        }
        return BackgroundTaskResult.Ok;
    }

    private async Task<bool> ArchiveReleaseAsync(int tenantId, long releaseId, CancellationToken cancellationToken)
    {
        try
        {
            _logger.InfoFormat(CultureInfo.CurrentCulture,
                "Retention Archiving Task: Processing started for Tenant {0}, Release {1}.",
                tenantId, releaseId);

            // The setting is loaded once per release and reused for every batch, so a change made
            // during the run is not seen.
            var retention = await GetRetentionAsync(tenantId, releaseId);
            // A null cursor makes the first query start above id 0.
            UiArchivableJob? cursor = null;
            do
            {
                // Cancellation surfaces as OperationCanceledException, which the catch below turns
                // into a false result.
                cancellationToken.ThrowIfCancellationRequested();

                cursor = await ArchiveBatchAsync(cursor, retention, tenantId, cancellationToken);
                // The lease is extended after every batch, including the final empty one that ends
                // the loop.
                if (!await BackgroundTaskExecutionContext.Current.TryExtendLeaseTimeAsync(_options.WriteBatchTimeout,
                        cancellationToken))
                {
                    _logger.WarnFormat(CultureInfo.CurrentCulture,
                        "Retention Archiving Task: Processing suspended for Tenant {0}, Release {1} because background task lease is no longer valid.",
                        retention.TenantId, retention.ReleaseId);
                    return false;
                }
            } while (cursor is not null);

            _logger.InfoFormat(CultureInfo.CurrentCulture,
                "Retention Archiving Task: Processing done for Tenant {0}, Release {1}.",
                tenantId, releaseId);
            return true;
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            _logger.ErrorFormat(CultureInfo.CurrentCulture,
                "Retention Archiving Task: Processing failed for Tenant {0}, Release {1}.",
                tenantId, releaseId);

            await _alertPublisher.PublishAlertAsync(tenantId, releaseId, RetentionAction.Archive, ex.GetUserFriendlyMessage());
            // An alert is published for every failure, cancellation included, but only
            // cancellation returns false and stops ExecuteAsync.
            return ex is not OperationCanceledException;
        }
    }

    private async Task<UiArchivableJob?> ArchiveBatchAsync(UiArchivableJob? cursor,
        UiReleaseRetentionSetting retention, int tenantId,
        CancellationToken cancellationToken)
    {
        var entities = await GetBatchAsync(cursor, retention, cancellationToken);
        // An empty batch returns a null cursor, which ends the do-while loop in
        // ArchiveReleaseAsync.
        if (entities.Count == 0)
        {
            return null;
        }

        // delete media files only after successful archiving
        if (retention.Action is RetentionAction.Archive)
        {
            // If writing throws, the exception skips media removal and cleanup, so the rows stay
            // and are picked up again on a later run.
            await WriteBatchAsync(entities, retention, cancellationToken);
            await RemoveMediaAsync(tenantId, entities);
        }

        // Cleanup runs whatever the action is, so for a non-Archive action the rows are deleted
        // without being written anywhere.
        await CleanupBatchAsync(entities, retention);

        // Batches are ordered by Id, so the last entity holds the highest id. With a batch size of
        // 500 and ids 1 to 500, the next query asks for Id > 500.
        return entities.Last();
    }

    private Task<List<UiArchivableJob>> GetBatchAsync(UiArchivableJob? cursor, UiReleaseRetentionSetting retention,
        CancellationToken cancellationToken)
    {
        return _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
        {
            // Keyset paging on Id instead of Skip keeps each query cheap and is unaffected by rows
            // deleted from earlier batches.
            var minId = cursor?.Id ?? 0;
            // Only jobs in Completed status for this tenant and release are taken, read without
            // tracking, since they are only written out and deleted by id.
            return await _database.ArchivableJobs
                .AsNoTracking()
                .Where(x => x.TenantId == retention.TenantId)
                .Where(x => x.ReleaseId == retention.ReleaseId)
                .Where(x => x.RetentionStatus == RetentionStatus.Completed)
                .Where(x => x.Id > minId)
                .OrderBy(x => x.Id)
                .Take(_options.WriteBatchSize)
                .ToListAsync(cancellationToken);
        });
    }

    /// <summary>
    /// Errors are logged per job and swallowed, so one job's media failure neither stops other jobs
    /// nor blocks the row cleanup that follows.
    /// </summary>
    private async Task RemoveMediaAsync(int tenantId, List<UiArchivableJob> entities)
    {
        foreach (var entitiy in entities)
        {
            if (entitiy.ExecutionMediaStorageLocation is not null)
            {
                try
                {
                    // The column holds one or more JSON StorageLocation values joined by '|', so
                    // "{a}|{b}" yields two deletes. The query is lazy, so bad JSON throws inside
                    // the try during enumeration.
                    IEnumerable<StorageLocation> storageLocations = entitiy.ExecutionMediaStorageLocation
                        .Split('|')
                        .Select(storageLocation => JsonConvert.DeserializeObject<StorageLocation>(storageLocation)!);
                    // The tenant storage client is fetched again for every job that has media.
                    var storageClient = await _storageManager.GetTenantClientAsync(tenantId);
                    foreach (var s in storageLocations)
                    {
                        await storageClient.DeleteObjectAsync(s);
                    }
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat(CultureInfo.CurrentCulture,
                        "Retention Archiving Task: Failed to delete media for job {0}: {1}", entitiy.Id, ex.Message);
                }
            }
        }
    }

    private async Task WriteBatchAsync(List<UiArchivableJob> entities, UiReleaseRetentionSetting retention,
        CancellationToken cancellationToken)
    {
        _logger.InfoFormat(CultureInfo.CurrentCulture,
            "Retention Archiving Task: Writing {0} items to the archive of Tenant {1}, Release {2}.",
            entities.Count, retention.TenantId, retention.ReleaseId);

        // The archive write and its audit share one unit of work, so the audit is tied to the file
        // the writer returned.
        await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
        {
            var filePath = await _writer.WriteAsync(retention, entities, cancellationToken);
            await _auditor.AuditArchivingAsync(retention, filePath);
        });
    }
    private async Task CleanupBatchAsync(IReadOnlyList<UiArchivableJob> entities, UiReleaseRetentionSetting retention)
    {
        _logger.InfoFormat(CultureInfo.CurrentCulture,
            "Retention Archiving Task: Deleting {0} items from the source of Tenant {1}, Release {2}.",
            entities.Count, retention.TenantId, retention.ReleaseId);

        await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
        {
            // after flipping the retention status, we're good to directly delete the entities
            await _database.BulkOperations.BulkDeleteAsync<UiArchivableJob>(entities.Select(x => x.Id), new BulkOperationOptions(false));
            // The cleanup audit shares the unit of work with the bulk delete.
            await _auditor.AuditCleanupAsync(retention);
        });
    }

    private Task<UiReleaseRetentionSetting> GetRetentionAsync(int tenantId, long releaseId)
        => _unitOfWorkManager.ExecuteInReadScope(async () =>
        {
            // With the soft-delete filter off, the explicit IsDeleted check below is what keeps
            // deleted settings out of the result.
            using (_unitOfWorkManager.Current.DisableFilter("SoftDelete"))
            {
                var setting = await _database.ReleaseRetentionSettings
                    .AsNoTracking()
                    .Include(x => x.Bucket)
                    .Include(x => x.Release)
                    .Where(x => x.ReleaseId == releaseId)
                    .Where(x => !x.IsDeleted)
                    .FirstOrDefaultAsync();

                // fake the retention, so the logging fields will be filled
                setting ??= new UiReleaseRetentionSetting
                {
                    TenantId = tenantId,
                    ReleaseId = releaseId
                };

                // With the stub, the batch query still runs for the given tenant and release ids.
                return setting;
            }
        });
}
