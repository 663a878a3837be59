/*
 * Removes expired queue items from the live table one tenant batch at a time and records a copy of
 * each in a staging table, acting as the queue delete worker of a generic retention pipeline. A
 * single SQL batch selects up to a batch size of expired items, deletes them, writes their details
 * into DeletableQueueItems and returns how many it selected. Resources to process are read back
 * from that staging table as distinct tenant and queue pairs. A tenant is processed only when its
 * queue retention feature flag is on.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Castle.Core.Logging;
using System.Data.SqlClient;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Abstractions.Models;

namespace UiPath.Orchestrator.Retention.Queues.Workers
{
    public class QueueItemDeleter : BaseRetentionPolicyWorker<QueueDeleteRetentionPolicyTaskHandler>, IDeleter
    {
        private const string _query = @"
DECLARE @ids TABLE(Id BIGINT);

WITH
    xqi AS (
        SELECT Id, TenantId, QueueDefinitionId, DATEDIFF(day,
	        CASE WHEN COALESCE(LastModificationTime, CreationTime) > COALESCE(EndProcessing, StartProcessing, CreationTime)
	        THEN COALESCE(LastModificationTime, CreationTime) ELSE COALESCE(EndProcessing, StartProcessing, CreationTime) END,
	        GETUTCDATE()) AS DaysOld
        FROM dbo.QueueItems
        WHERE TenantId = @tenantId
        AND IsDeleted = 0
        AND Status IN (2, 3, 4, 5, 6)),
    xq AS (
        SELECT q.Id AS QueueDefinitionId, ISNULL(rs.Period, @defaultDeletePeriod) AS [Period]
        FROM dbo.QueueDefinitions q
        LEFT JOIN dbo.RetentionSettings rs ON rs.Discriminator = 'Queue' AND rs.QueueDefinitionId = q.Id AND rs.IsDeleted = 0
        WHERE q.TenantId = @tenantId AND q.IsDeleted = 0
        AND ISNULL(rs.Action, 0) = 0)
INSERT INTO @ids
SELECT TOP(@take) Id
FROM xqi
JOIN xq ON xqi.QueueDefinitionId = xq.QueueDefinitionId
WHERE xqi.TenantId = @tenantId
AND xqi.DaysOld > xq.Period;

DELETE qi
OUTPUT
    GETUTCDATE(),
    deleted.TenantId,
    deleted.QueueDefinitionId,
    0,
    rs.Id as RetentionId,
    deleted.Id AS QueueItemId,
    deleted.[Key] AS QueueItemKey,
    deleted.Reference,
    deleted.Status,
	deleted.CreationTime,
	deleted.StartProcessing,
	deleted.EndProcessing,
	0
INTO DeletableQueueItems(
    Timestamp,
    TenantId,
    QueueDefinitionId,
    ItemCount,
    RetentionSettingId,
    QueueItemId,
    QueueItemKey,
    Reference,
    Status,
	CreationTime,
    StartProcessing,
    EndProcessing,
	Action)
FROM dbo.QueueItems qi
JOIN @ids x on x.Id = qi.Id
LEFT JOIN dbo.RetentionSettings rs ON rs.Discriminator = 'Queue' AND rs.QueueDefinitionId = qi.QueueDefinitionId AND rs.IsDeleted = 0

SELECT COUNT(1) FROM @ids;";

        private readonly RetentionDeletionOptions _deletionOptions;
        /// <summary>
        /// Supplies DefaultDeletePeriod for queues that have no retention setting.
        /// </summary>
        private readonly RetentionPolicyOptions _policyOptions;
        private readonly IQueueRetentionTables _database;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IUiFeatureChecker _featureChecker;
        private readonly IAbpSession _session;

        public QueueItemDeleter(
            IOptionsMonitor<RetentionDeletionOptions> deletionOptions,
            IOptionsMonitor<QueueRetentionPolicyOptions> policyOptions,
            IQueueRetentionTables database,
            IUnitOfWorkManager unitOfWorkManager,
            IUiFeatureChecker featureChecker,
            IAbpSession session,
            ILogger logger,
            IUiBackgroundTaskService<UiRetentionBackgroundTask> backgroundTaskService)
            : base(deletionOptions.GetQueuesOptions(), logger, backgroundTaskService)
        {
            // The deletion options are resolved for queues both here and for the base worker, so
            // both use the same batch settings.
            _deletionOptions = deletionOptions.GetQueuesOptions();
            _policyOptions = policyOptions.GetQueuesOptions();
            _database = database;
            _unitOfWorkManager = unitOfWorkManager;
            _featureChecker = featureChecker;
            _session = session;
        }

        /// <summary>
        /// Lists each distinct tenant and queue pair that has rows in DeletableQueueItems. The rows
        /// are read without change tracking inside a read scope.
        /// </summary>
        protected override Task<List<ResourceIdentifier>> GetResourcesAsync(CancellationToken cancellationToken)
        {
            return _unitOfWorkManager.ExecuteInReadScope(async () =>
            {
                return await _database.DeletableQueueItems
                    .AsNoTracking()
                    .Select(x => new ResourceIdentifier
                    {
                        TenantId = x.TenantId,
                        ResourceId = x.QueueDefinitionId,
                    })
                    .Distinct()
                    .ToListAsync(cancellationToken);
            });
        }

        /// <summary>
        /// Switches the session to the tenant, with no user, for the length of the check, so the
        /// feature flag is evaluated for that tenant.
        /// </summary>
        protected override async Task<bool> IsFeatureEnabledAsync(int tenantId)
        {
            using (_session.Use(tenantId, userId: null))
                return await _featureChecker.IsApplicationFeatureEnabledAsync("Queues.RetentionWorkers.Enabled");
        }

        /// <summary>
        /// Runs the SQL batch once inside a unit of work with distributed transactions enabled.
        /// Selected ids are held in a table variable, deleted from QueueItems and output into
        /// DeletableQueueItems with ItemCount and Action set to 0. The queue's retention setting id
        /// is also recorded, and it is null when the queue has no setting. The result is the number
        /// of ids selected: at most the batch size, and zero when nothing has expired.
        /// </summary>
        protected override Task<int> TransferBatchAsync(int tenantId, CancellationToken cancellationToken)
        {
            return _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                SqlParameter[] parameters =
                {
                    SqlParametersNullSafe.Create("@defaultDeletePeriod", _policyOptions.DefaultDeletePeriod),
                    SqlParametersNullSafe.Create("@take", (object)_deletionOptions.TransferBatchSize),
                    SqlParametersNullSafe.Create("@tenantId", (object)tenantId),
                };

                // FirstOrDefaultAsync reads the single count returned by the final SELECT.
                return await _database.BackingDatabase
                    .SqlQuery<int>(_query, parameters)
                    .FirstOrDefaultAsync(cancellationToken);
            }, enableDistributedTransaction: true);
        }
    }
}
