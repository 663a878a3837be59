/*
 * Deletes finished jobs under release retention rules in three SQL steps per tenant. First, up to
 * a batch of eligible jobs is copied into `DeletableJobs` with status 0. Next, their events and
 * execution media are deleted. Last, the job rows are deleted in batches, and each batch is marked
 * with status 1. `GetResourcesAsync` lists the tenant and release pairs found in `DeletableJobs`.
 * `IsFeatureEnabledAsync` gates each tenant by a feature flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using Abp.Domain.Uow;
using System.Data.SqlClient;
using Microsoft.Extensions.Options;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Abstractions.Models;
using Abp.Extensions;
using UiPath.Orchestrator.Core.Extensions;
using Abp.Runtime.Session;

namespace UiPath.Orchestrator.Retention.Releases.Workers
{
    public class JobDeleter : BaseRetentionPolicyWorker<ReleaseDeleteRetentionPolicyTaskHandler>, IDeleter
    {
        private readonly RetentionDeletionOptions _deletionOptions;
        private readonly RetentionPolicyOptions _policyOptions;
        private readonly IReleaseRetentionTables _database;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IUiFeatureChecker _featureChecker;
        private readonly IAbpSession _session;

        private readonly string _queryToPopulateIntermediaryTable =
            $@"
DECLARE @ids TABLE(Id BIGINT);

WITH
    xr AS (
        SELECT r.[Id] AS [ReleaseId], DATEADD(DAY, -ISNULL(rs.[Period], @defaultDeletePeriod), GETUTCDATE()) AS [CutoffTime]
        FROM [dbo].[Releases] r
        LEFT JOIN [dbo].[RetentionSettings] rs ON rs.[Discriminator] = 'Release' AND rs.[ReleaseId] = r.[Id] AND rs.[IsDeleted] = 0 AND rs.[TenantId] = @tenantId
        WHERE r.[TenantId] = @tenantId
        AND ISNULL(rs.[Action], 0) = 0)
INSERT INTO @ids
SELECT TOP(@take) j.[Id]
FROM [dbo].[Jobs] j
JOIN xr ON j.[ReleaseId] = xr.[ReleaseId] 
WHERE
j.[TenantId] = @tenantId AND
j.[State] IN (4, 5, 6) AND
j.[EndTime] < xr.[CutoffTime]

INSERT INTO [dbo].[DeletableJobs](
    [Timestamp],
    [TenantId],
    [ReleaseId],
    [RetentionSettingId],
    [JobId],
    [JobKey],
    [Reference],
    [State],
	[CreationTime],
    [StartTime],
    [EndTime],
	[Action],
    [ExecutionMediaStorageLocation],
    [RetentionStatus]
) 
SELECT 
    GETUTCDATE(),
    j.[TenantId],
    j.[ReleaseId],
    rs.[Id] AS RetentionId,
    j.[Id] AS JobId,
    j.[Key] AS JobKey,
    j.[Reference],
    j.[State],
	j.[CreationTime],
	j.[StartTime],
	j.[EndTime],
	0,
    sl.[StorageLocations] AS ExecutionMediaStorageLocation,
    0

FROM [dbo].[Jobs] j
JOIN @ids x on x.[Id] = j.[Id]
LEFT JOIN [dbo].[RetentionSettings] rs ON rs.[Discriminator] = 'Release' AND rs.[ReleaseId] = j.[ReleaseId] AND rs.[IsDeleted] = 0 AND rs.[TenantId] = @tenantId
LEFT JOIN (
    SELECT 
        media.[JobId] AS JobId, 
        STRING_AGG(media.[StorageLocation], '|') AS StorageLocations
    FROM [dbo].[ExecutionMedia] media
    GROUP BY media.[JobId]) sl on sl.[JobId] = j.[Id];

SELECT COUNT(1) FROM @ids;";

        /// <summary>
        /// Clears the JobEvents and then the ExecutionMedia rows of every pending staged job, 4000
        /// rows at a time. It waits half a second between batches and stops when a batch deletes
        /// nothing.
        /// </summary>
        private readonly string _queryToDeleteDependencies =
            $@"
DECLARE @batchsize int = 4000;
DECLARE @ids TABLE(Id BIGINT);
DECLARE @deleted int = 1; 
DECLARE @updated int = 1; 

SET NOCOUNT OFF; 

INSERT INTO @ids SELECT [JobId] FROM [dbo].[DeletableJobs] WHERE [RetentionStatus] = 0 AND [TenantId] = @tenantId;

WHILE @deleted > 0 
BEGIN
	DELETE TOP (@batchsize) [dbo].[JobEvents] 
	WHERE [JobId] IN (SELECT * FROM @ids);

	SET @deleted = @@ROWCOUNT;

    WAITFOR DELAY '00:00:00.50';
END

SET @deleted = 1;

WHILE @deleted > 0 
BEGIN
	DELETE TOP (@batchsize) [dbo].[ExecutionMedia] 
	WHERE [JobId] IN (SELECT * FROM @ids);

	SET @deleted = @@ROWCOUNT;

    WAITFOR DELAY '00:00:00.50';
END";

        /// <summary>
        /// Each pass takes up to 4000 pending staged ids, deletes those jobs and marks their
        /// staging rows with status 1 inside one transaction. This keeps the deletion and the mark
        /// together, and marked rows are not taken again. The loop ends when a pass deletes no job
        /// rows.
        /// </summary>
        private readonly string _queryToDeleteJobs =
            $@"
DECLARE @ids TABLE(Id BIGINT);
DECLARE @batchSize int = 4000;
DECLARE @deleted int = 1; 

SET NOCOUNT OFF; 

WHILE @deleted > 0 
BEGIN

    INSERT INTO @ids SELECT TOP (@batchSize) [JobId] FROM [dbo].[DeletableJobs]
        WHERE [RetentionStatus] = 0 AND [TenantId] = @tenantId;

    BEGIN TRANSACTION;

	    DELETE [dbo].[Jobs] 
	    WHERE [Id] IN (SELECT * FROM @ids);

	    SET @deleted = @@ROWCOUNT;	

	    UPDATE [dbo].[DeletableJobs] SET [RetentionStatus] = 1
            WHERE [JobId] in (SELECT * FROM @ids);

	    DELETE FROM @ids;

    COMMIT TRANSACTION; 

    WAITFOR DELAY '00:00:00.50';

END";

        public JobDeleter(IOptionsMonitor<RetentionDeletionOptions> deletionOptions, IOptionsMonitor<ReleaseRetentionPolicyOptions> policyOptions, IReleaseRetentionTables database, IUnitOfWorkManager unitOfWorkManager, IUiFeatureChecker featureChecker, IAbpSession session, ILogger logger, IUiBackgroundTaskService<UiRetentionBackgroundTask> backgroundTaskService)
            : base(deletionOptions.GetReleasesOptions(), logger, backgroundTaskService)
        {
            _deletionOptions = deletionOptions.GetReleasesOptions();
            _policyOptions = policyOptions.GetReleasesOptions();
            _database = database;
            _unitOfWorkManager = unitOfWorkManager;
            _featureChecker = featureChecker;
            _session = session;
        }

        /// <inheritdoc />
        protected override async Task<List<ResourceIdentifier>> GetResourcesAsync(CancellationToken cancellationToken)
        {
            // Reads every staged row regardless of status. It returns distinct tenant and release
            // pairs, without change tracking.
            return await _unitOfWorkManager.ExecuteInReadScope(async () => await _database.DeletableJobs.AsNoTracking().Select(x => new ResourceIdentifier { TenantId = x.TenantId, ResourceId = x.ReleaseId }).Distinct().ToListAsync(cancellationToken));
        }

        /// <inheritdoc />
        protected override async Task<bool> IsFeatureEnabledAsync(int tenantId)
        {
            // Switches the ambient session to the tenant, so the flag is evaluated for that
            // tenant. Disposing restores the previous session.
            using (_session.Use(tenantId, null))
            {
                return await _featureChecker.IsReleaseRetentionFeaturePhaseTwoActive();
            }
        }

        /// <inheritdoc />
        protected override async Task<int> TransferBatchAsync(int tenantId, CancellationToken cancellationToken)
        {
            // Result codes: 0 means nothing staged, -1 means a duplicate key while staging, and a
            // positive value is the number of jobs staged.
            var transferred = 0;
            await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                SqlParameter[] parameters =
                {
                    SqlParametersNullSafe.Create("@defaultDeletePeriod", _policyOptions.DefaultDeletePeriod),
                    SqlParametersNullSafe.Create("@take", _deletionOptions.TransferBatchSize),
                    SqlParametersNullSafe.Create("@tenantId", tenantId),
                };

                try {
                    transferred = await _database.BackingDatabase.SqlQuery<int>(_queryToPopulateIntermediaryTable, parameters).FirstOrDefaultAsync(cancellationToken);
                }
                catch (SqlException e)
                {
                    // A duplicate key means rows are already staged. -1 lets the deletion steps
                    // still run on them. Any other SqlException is caught without rethrow and
                    // leaves 0, which ends the call without deleting.
                    if (e.IsDuplicateKeyException())
                    {
                        transferred = -1;
                    }
                }
            });

            // Deletion is skipped only on 0, so -1 and positive counts both proceed.
            if (transferred == 0)
            {
                return transferred;
            }

            // The unit of work is non-transactional with a five-minute timeout. The jobs script
            // opens its own per-batch transactions, and the event and media deletes commit as they
            // go. Dependencies are removed before their jobs.
            await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                SqlParameter[] parameters =
                {
                    SqlParametersNullSafe.Create("@tenantId", tenantId),
                };

                await _database.BackingDatabase.ExecuteSqlCommandAsync(_queryToDeleteDependencies, cancellationToken, parameters);
                await _database.BackingDatabase.ExecuteSqlCommandAsync(_queryToDeleteJobs, cancellationToken, parameters);
            },
            new UnitOfWorkOptions()
            {
                IsTransactional = false,
                Timeout = TimeSpan.FromMinutes(5),
            });

            // The caller receives the staged count, or -1 after a duplicate key, not the number of
            // rows deleted.
            return transferred;
        }
    }
}
