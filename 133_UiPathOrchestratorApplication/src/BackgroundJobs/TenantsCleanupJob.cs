/*
 * Removes tenants that were soft-deleted longer ago than a configured grace period. The job works
 * in batches of at most TenantBatchSize tenants, oldest deletion first. Each batch runs in its own
 * transaction and goes through two steps: first the tenant's storage blobs and bucket are deleted,
 * then its database rows are removed table by table and the tenant rows last. The loop stops when
 * the batch query comes back empty. It moves forward only because each pass hard-deletes the
 * tenants it fetched; otherwise the same batch would be returned again.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using UiPath.Orchestrator.Application.Helpers;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Storage;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Application.BackgroundJobs
{
    public class TenantsCleanupJob : BaseSystemJob, ITransientDependency
    {
        public const string DefaultCron = "0 0 22 1/1 * ? *"; // at 22:00 every day
        /// <summary>
        /// Caps how many tenants one query returns, and so how much work one per-batch transaction
        /// holds.
        /// </summary>
        private const int TenantBatchSize = 200;

        private readonly IUiTenantRepository _tenantRepository;
        private readonly IStorageManager _storageManager;
        private readonly IManagementService _managementService;
        private readonly ITenantTablesRepository _tenantTablesRepository;
        private readonly ISettingsProvider _settingsProvider;

        public TenantsCleanupJob(
            IUiTenantRepository tenantRepository,
            IStorageManager storageManager,
            IManagementService managementService,
            ITenantTablesRepository tenantTablesRepository,
            ISettingsProvider settingsProvider)
        {
            _tenantRepository = tenantRepository;
            _storageManager = storageManager;
            _managementService = managementService;
            _tenantTablesRepository = tenantTablesRepository;
            _settingsProvider = settingsProvider;
        }

        /// <summary>
        /// Suppressing the ambient transaction lets each batch commit on its own through
        /// RequiresNew. A failure in a later batch therefore does not roll back batches that
        /// already completed.
        /// </summary>
        [UnitOfWork(TransactionScopeOption.Suppress)]
        protected override async Task ExecuteInternalAsync()
        {
            var tables = _managementService.GetTables();
            var tablesToDelete = new TenantDeletionTablesCollection(tables);
            IList<TenantIdentifier> tenantBatch;
            // GetNextBatch runs outside the per-batch unit of work, so it reads through the
            // job-level unit of work. The cancellation token is read again for every call.
            while ((tenantBatch = await GetNextBatch(UiCancellationTokenProvider.Current)).Any())
            {
                // Storage deletion is not part of this database transaction. If the database step
                // throws, CompleteAsync is skipped and the row deletions roll back, but the blobs
                // stay deleted. The tenants then remain soft-deleted and a later query picks them
                // up again.
                using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.RequiresNew))
                {
                    await DeleteTenantBuckets(tenantBatch, UiCancellationTokenProvider.Current);
                    await DeleteDatabaseEntities(tenantBatch, tablesToDelete, UiCancellationTokenProvider.Current);
                    await uow.CompleteAsync();
                }
            }
        }

        /// <summary>
        /// Works through the tenants one at a time. The storage client is resolved by tenant Id and
        /// the bucket by tenant Key. Blob cleanup is tuned by three settings: batch size, bounded
        /// capacity and degree of parallelism.
        /// </summary>
        private async Task DeleteTenantBuckets(IList<TenantIdentifier> tenantBatch, CancellationToken ct)
        {
            var watch = Stopwatch.StartNew();
            if (Logger.IsInfoEnabled)
            {
                Logger.Info("[TenantsCleanupJob] DeleteTenantBuckets - Starting deletion of Orchestrator Packages, Libraries and Buckets blobs");
            }

            foreach (var tenantIdentifier in tenantBatch)
            {
                var client = await _storageManager.GetTenantClientAsync(tenantIdentifier.Id);
                var tenantBucket = _storageManager.GetTenantBucket(tenantIdentifier.Key);

                var request = new CleanupFilesRequest
                {
                    Location = new StorageLocation
                    {
                        Bucket = tenantBucket,
                    },
                    BatchSize = _settingsProvider.BucketsGarbageCollectBatchSize(),
                    BoundedCapacity = _settingsProvider.BucketsGarbageCollectBoundedCapacity(),
                    MaxDegreeOfParallelism = _settingsProvider.BucketsGarbageCollectDOP()
                };
                // delete all blobs in the bucket's folder
                await client.CleanupLocationAsync(request, ct);

                // delete the bucket
                await client.DeleteBucketAsync(tenantBucket, ct);
            }

            watch.Stop();
            if (Logger.IsInfoEnabled)
            {
                Logger.Info($"[TenantsCleanupJob] DeleteTenantBuckets - Finished in {watch.Elapsed}");
            }
        }

        /// <summary>
        /// For tables with a tenant id column, rows are deleted by that id directly. Other tables
        /// are reached through a reference table's foreign and primary key columns. Tenant rows are
        /// deleted only after every table is processed, so rows that point at a tenant go first.
        /// </summary>
        private async Task DeleteDatabaseEntities(
            IList<TenantIdentifier> tenantBatch,
            TenantDeletionTablesCollection tablesToDelete,
            CancellationToken ct)
        {
            var tenantsToDelete = tenantBatch.Select(x => x.Id).ToList();
            var watch = Stopwatch.StartNew();
            if (Logger.IsInfoEnabled)
            {
                Logger.Info("[TenantsCleanupJob] DeleteDatabaseEntities - Starting deletion of database entities");
            }

            foreach (var table in tablesToDelete)
            {
                // Cancellation is checked only between tables, since the repository calls receive
                // no token. Throwing here leaves the unit of work incomplete, so this batch's
                // deletions roll back.
                ct.ThrowIfCancellationRequested();
                int deletedEntities;
                if (table.HasTenantId)
                {
                    deletedEntities = await _tenantTablesRepository.HardDeleteTableEntriesForTenantsAsync(table.Name, tenantsToDelete);
                }
                else
                {
                    deletedEntities = await _tenantTablesRepository.HardDeleteTableEntriesForTenantsAsync(
                        table.Name,
                        table.TenantReferenceTable,
                        table.TenantReferenceFkColumn,
                        table.TenantReferencePkColumn,
                        tenantsToDelete);
                }

                if (Logger.IsInfoEnabled)
                {
                    Logger.Info($"[TenantsCleanupJob] DeleteDatabaseEntities - Finished deleting {deletedEntities} entities from {table.Name}");
                }
            }
            ct.ThrowIfCancellationRequested();
            var totalDeletedTenants = await _tenantTablesRepository.HardDeleteTenantsByIdAsync(tenantsToDelete);
            watch.Stop();
            if (Logger.IsInfoEnabled)
            {
                Logger.Info($"[TenantsCleanupJob] DeleteDatabaseEntities - Finished deleting {totalDeletedTenants} tenants in {watch.Elapsed}");
            }
        }

        /// <summary>
        /// Exposes the next batch of tenants to delete
        /// </summary>
        /// <returns>Returns a list of max TenantBatchSize deleted tenants</returns>
        private async Task<IList<TenantIdentifier>> GetNextBatch(CancellationToken ct)
        {
            // Takes midnight today in local time and subtracts the grace period. With a 7-day
            // grace period, a tenant deleted at 08:00 seven days ago is not selected until
            // tomorrow's run.
            var dateReference = DateTime.Now.Date.AddDays(-_settingsProvider.TenantCleanupGracePeriodInDays());
            // The soft-delete filter would otherwise hide every IsDeleted tenant, and the query
            // would always come back empty.
            using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.SoftDelete))
            {
                var batch = await _tenantRepository.GetAll().Where(x => x.IsDeleted).Where(x => x.DeletionTime <= dateReference)
                    .OrderBy(x => x.DeletionTime).Select(x => new TenantIdentifier() { Id = x.Id, Key = x.Key}).Take(TenantBatchSize).ToListAsync(ct);
                // The guard avoids serializing the batch to JSON when info logging is off.
                if (Logger.IsInfoEnabled)
                {
                    var serializedBatch = JsonConvert.SerializeObject(batch);
                    Logger.Info($"[TenantsCleanupJob] GetNextBatch - Found {batch.Count} deleted tenants with DeletionTime <= {dateReference}. Batch : {serializedBatch}");
                }

                return batch;
            }
        }

        /// <summary>
        /// Projection of only the two tenant columns the cleanup needs: Id for the storage client
        /// and database deletes, Key for the bucket.
        /// </summary>
        private class TenantIdentifier
        {
            public int Id { get; set; }
            public string Key { get; set; }

        }
    }
}
