/*
 * Applies release delete retention as a tenant background task, one release id at a time. For each
 * release it loads the stored retention setting, or a default policy if none exists. It then pages
 * through that release's Completed jobs. Each batch is archived and audited, its execution media
 * is removed from tenant storage, and its rows are bulk-deleted and audited. The last job of each
 * batch is the cursor for the next query, and the task lease is renewed after every batch. A lost
 * lease or a cancellation stops all remaining releases, while other errors raise an alert and
 * processing moves on to the next release.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.DataAccess.Comon.Util;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Abstractions.Models;
using UiPath.Orchestrator.Storage;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Retention.Releases.Workers
{
    [BackgroundTaskHandler(HandlerName)]
    public class ReleaseDeleteRetentionPolicyTaskHandler : ITenantBackgroundTaskHandler<RetentionPolicyTaskArgs, IUiBackgroundTaskRuntimeInfoBase>
    {
        public const string HandlerName = "ReleaseDeleteRetentionPolicyTaskHandler";

        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IReleaseRetentionTables _database;
        private readonly BaseRetentionPolicyWriter<JobDeleteRetentionPolicyModel, UiReleaseRetentionSetting, UiDeletableJob> _writer;
        private readonly BaseRetentionAuditor<UiReleaseRetentionSetting> _auditor;
        private readonly IRetentionAlertPublisher _alertPublisher;
        private readonly RetentionDeletionOptions _deletionOptions;
        private readonly ReleaseRetentionPolicyOptions _policyOptions;
        private readonly IStorageManager _storageManager;
        private readonly ILogger _logger;

        public ReleaseDeleteRetentionPolicyTaskHandler(
           IUnitOfWorkManager unitOfWorkManager,
           IReleaseRetentionTables database,
           BaseRetentionPolicyWriter<JobDeleteRetentionPolicyModel, UiReleaseRetentionSetting, UiDeletableJob> writer,
           BaseRetentionAuditor<UiReleaseRetentionSetting> auditor,
           ReleaseRetentionAlertPublisher alertPublisher,
           IOptionsMonitor<RetentionDeletionOptions> deletionOptions,
           IOptionsMonitor<ReleaseRetentionPolicyOptions> policyOptions,
           IStorageManager storageManager,
           ILogger logger)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _database = database;
            _writer = writer;
            _auditor = auditor;
            _alertPublisher = alertPublisher;
            // Options are read once here, so later changes to the monitored options do not reach
            // this instance.
            _deletionOptions = deletionOptions.GetReleasesOptions();
            _policyOptions = policyOptions.GetReleasesOptions();
            _storageManager = storageManager;
            _logger = logger;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(RetentionPolicyTaskArgs args, IUiBackgroundTaskRuntimeInfoBase backgroundTask, CancellationToken ct = default)
        {
            // Without a tenant id the task fails before any release is touched.
            var tenantId = backgroundTask.TenantId ?? throw new InvalidOperationException("Operation requires tenant context.");

            _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Deletion Task: Started execution for Tenant {0}.", tenantId);

            // Releases run in argument order, and a false result from a lost lease or a
            // cancellation skips every release after it.
            foreach (var releaseId in args.ResourceIds)
            {
                var result = await ApplyDeleteRetentionPolicy(tenantId, releaseId, ct);

                if (!result)
                {
                    break;
                }
            }

            // Ok is returned even after an early stop or a failed release, because those outcomes
            // are reported only through logs and alerts.
            return BackgroundTaskResult.Ok;
        }

        private async Task<bool> ApplyDeleteRetentionPolicy(int tenantId, long releaseId, CancellationToken cancellationToken)
        {
            try
            {
                _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Deletion Task: Processing started for Tenant {0}, Release {1}.", tenantId, releaseId);

                // Loaded once per release and reused for every batch, so all batches of a release
                // use the same policy.
                var retention = await GetRetentionAsync(tenantId, releaseId);

                // A null cursor makes the first query start above Id 0; after that it holds the
                // last job of the previous batch.
                UiDeletableJob cursor = null;

                do
                {
                    // A cancellation thrown here reaches the catch below, which returns false and
                    // so ends the whole task.
                    cancellationToken.ThrowIfCancellationRequested();

                    cursor = await BatchApplyDeleteRetentionPolicyAsync(cursor, retention, tenantId, cancellationToken);

                    // The lease is extended by WriteBatchTimeout after every batch, including the
                    // final empty one.
                    var isLeaseExtended = await BackgroundTaskExecutionContext.Current.TryExtendLeaseTimeAsync(_deletionOptions.WriteBatchTimeout, cancellationToken);

                    if (!isLeaseExtended)
                    {
                        _logger.WarnFormat(CultureInfo.CurrentCulture,
                            "Retention Deletion Task: Processing suspended for Tenant {0}, Release {1} because background task lease is no longer valid.",
                            retention.TenantId, retention.ReleaseId);

                        // Batches already processed for this release stay deleted, and the
                        // remaining jobs wait for a later run.
                        return false;
                    }
                }
                while (cursor != null);

                _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Deletion Task: Processing done for Tenant {0}, Release {1}.", tenantId, releaseId);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                _logger.ErrorFormat(CultureInfo.CurrentCulture, "Retention Deletion Task: Processing failed for Tenant {0}, Release {1}.", tenantId, releaseId);

                await _alertPublisher.PublishAlertAsync(tenantId, releaseId, RetentionAction.Delete, ex.GetUserFriendlyMessage());

                // Cancellation yields false and halts the task. Any other error has already been
                // alerted, and returning true lets the next release run.
                return ex is not OperationCanceledException; // Returns true by default
            }

            return true;
        }

        private async Task<UiDeletableJob> BatchApplyDeleteRetentionPolicyAsync(UiDeletableJob cursor, UiReleaseRetentionSetting retention, int tenantId, CancellationToken cancellationToken)
        {
            var entities = await GetBatchAsync(cursor, retention, cancellationToken);

            // Returning a null cursor is what ends the do-while loop in
            // ApplyDeleteRetentionPolicy.
            if (!entities.Any())
            {
                return null;
            }

            // Rows are archived and audited first, media is removed next, and source rows are
            // deleted last, so no job is deleted before its archive write has committed.
            await WriteBatchAsync(entities, retention, cancellationToken);
            
            // Media failures are logged per job and never stop the batch.
            await RemoveMediaAsync(tenantId, entities);

            await CleanupBatchAsync(entities, retention);

            // The batch is ordered by Id, so its last entry has the highest Id and becomes the
            // next lower bound.
            return entities.Last();
        }

        private async Task<List<UiDeletableJob>> GetBatchAsync(UiDeletableJob cursor, UiReleaseRetentionSetting retention, CancellationToken cancellationToken)
        {
            // This is keyset paging. With WriteBatchSize 100 and a first batch ending at Id 412,
            // the next query asks for Id > 412. No offset is needed even though earlier rows have
            // been deleted.
            var minId = cursor?.Id ?? 0;

            // Rows are read without change tracking because they are only handed to the writer
            // and, by Id, to the bulk delete.
            return await _unitOfWorkManager.WithUnitOfWorkAsync(async () => await _database.DeletableJobs
                .AsNoTracking()
                .Where(x => x.TenantId == retention.TenantId)
                .Where(x => x.ReleaseId == retention.ReleaseId)
                .Where(x => x.RetentionStatus == RetentionStatus.Completed)
                .Where(x => x.Id > minId)
                .OrderBy(x => x.Id)
                .Take(_deletionOptions.WriteBatchSize)
                .ToListAsync(cancellationToken));
        }

        private async Task RemoveMediaAsync(int tenantId, List<UiDeletableJob> entities)
        {
            foreach (var entitiy in entities)
            {
                // Jobs without a storage location have no media to remove.
                if (entitiy.ExecutionMediaStorageLocation != null)
                {
                    try
                    {
                        // The stored value is one or more JSON StorageLocation objects joined by
                        // '|'. Deserialization is deferred until the loop below, so bad JSON is
                        // still caught by this try.
                        var storageLocations = entitiy.ExecutionMediaStorageLocation.Split('|')
                            .Select(storageLocation => JsonConvert.DeserializeObject<StorageLocation>(storageLocation));

                        // The client is fetched inside the try, so a failure here skips only this
                        // job's media.
                        var storageClient = await _storageManager.GetTenantClientAsync(tenantId);

                        foreach (var s in storageLocations)
                        {
                            await storageClient.DeleteObjectAsync(s);
                        }
                    }
                    catch (Exception e)
                    {
                        // An error on one location abandons the rest of that job's locations but
                        // not the other jobs.
                        _logger.ErrorFormat(CultureInfo.CurrentCulture, "Retention Archiving Task: Failed to delete media for job {0}: {1}", entitiy.Id, e.Message);
                    }
                }
            }
        }

        private async Task WriteBatchAsync(List<UiDeletableJob> entities, UiReleaseRetentionSetting retention, CancellationToken cancellationToken)
        {
            _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Deletion Task: Writing {0} items to the deletion archive of Tenant {1}, Release {2}.", entities.Count(), retention.TenantId, retention.ReleaseId);

            // The archive write and the deletion audit share one unit of work and commit together.
            await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                await _writer.WriteAsync(retention, entities, cancellationToken);
                await _auditor.AuditDeletionAsync(retention);
            });
        }

        private async Task CleanupBatchAsync(IReadOnlyList<UiDeletableJob> entities, UiReleaseRetentionSetting retention)
        {
            _logger.InfoFormat(CultureInfo.CurrentCulture, "Retention Deletion Task: Deleting {0} items from the source of Tenant {1}, Release {2}.", entities.Count, retention.TenantId, retention.ReleaseId);

            await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                // Only the job Ids go to the bulk delete, and the cleanup audit commits in the
                // same unit of work.
                await _database.BulkOperations.BulkDeleteAsync<UiDeletableJob>(entities.Select(x => x.Id), new BulkOperationOptions(false, null, false));
                await _auditor.AuditCleanupAsync(retention);
            });
        }

        private async Task<UiReleaseRetentionSetting> GetRetentionAsync(int tenantId, long releaseId)
        {
            return await _unitOfWorkManager.ExecuteInReadScope(async () =>
            {
                // With the soft-delete filter off, the included Release and Bucket load even if
                // soft-deleted, while the explicit IsDeleted check below still excludes deleted
                // settings.
                using var _ = _unitOfWorkManager.Current.DisableFilter(AbpDataFilters.SoftDelete);

                var retention = await _database.ReleaseRetentionSettings
                    .AsNoTracking()
                    .Include(x => x.Release)
                    .Include(x => x.Bucket)
                    .Where(x => x.ReleaseId == releaseId)
                    .Where(x => !x.IsDeleted)
                    .FirstOrDefaultAsync();

                // With no stored setting, the configured default policy is used with tenant and
                // release filled in. The Release lookup also runs with the filter off and yields
                // null if no release has that Id.
                if (retention == null)
                {
                    retention = _policyOptions.GetDefaultPolicy();
                    retention.TenantId = tenantId;
                    retention.ReleaseId = releaseId;
                    retention.Release = await _database.Releases.FirstOrDefaultAsync(x => x.Id == releaseId);
                }

                return retention;
            });
        }
    }
}
