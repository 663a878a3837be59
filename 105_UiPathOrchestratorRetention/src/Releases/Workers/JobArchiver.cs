/*
 * Archives old finished jobs for one tenant at a time in two phases driven by TransferBatchAsync.
 * First, a SQL script copies a batch of qualifying jobs into ArchivableJobs, together with their
 * event history and media locations. Then, if anything was staged, two scripts remove the staged
 * jobs' events, media and job rows. The staged rows still at status 0 are the only state the
 * phases share, so rows left at 0 by an interrupted run are deleted on the next pass. The base
 * worker uses the resource list and the phase-two feature gate.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using System.Data.SqlClient;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Abstractions.Models;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Extensions;

namespace UiPath.Orchestrator.Retention.Releases.Workers;

public class JobArchiver : BaseRetentionPolicyWorker<ReleaseArchiveRetentionPolicyTaskHandler>, IArchiver
{
    private const string _queryToConstructHistoryWithAgg = @"
SELECT
    event.[JobId],
    STRING_AGG(CAST(CONCAT(
        'Target State: ', 
        CASE event.[State] WHEN 0 THEN 'Pending' WHEN 1 THEN 'Running' WHEN 2 THEN 'Stopping' WHEN 3 THEN 'Terminating' WHEN 4 THEN 'Faulting' WHEN 5 THEN 'Successful' WHEN 6 THEN 'Stopped' WHEN 7 THEN 'Suspended' WHEN 8 THEN 'Resumed' ELSE CAST(event.State AS VARCHAR(10)) END, ', ',
        'Timestamp: ', 
        FORMAT(event.[CreationTime],'yyyy-MM-dd HH:mm:ss'), ', ',
        'Host: ', 
        event.[HostMachineName], ', ',
        'info: ',
        event.[Info]
        ) AS NVARCHAR(MAX)), CHAR(13)) AS History
FROM [dbo].[JobEvents] event
JOIN @ids x ON x.[Id] = event.[JobId]
GROUP BY event.[JobId]";

    private const string _queryToConstructHistoryWithXml = @"
SELECT
    event.[JobId],
    (SELECT CONCAT(
        'Target State: ', 
        CASE xevent.[State] WHEN 0 THEN 'Pending' WHEN 1 THEN 'Running' WHEN 2 THEN 'Stopping' WHEN 3 THEN 'Terminating' WHEN 4 THEN 'Faulting' WHEN 5 THEN 'Successful' WHEN 6 THEN 'Stopped' WHEN 7 THEN 'Suspended' WHEN 8 THEN 'Resumed' ELSE CAST(xevent.State AS VARCHAR(10)) END, ', ',
        'Timestamp: ', 
        FORMAT(xevent.[CreationTime],'yyyy-MM-dd HH:mm:ss'), ', ',
        'Host: ', 
        xevent.[HostMachineName], ', ',
        'info: ',
        xevent.[Info],
        CHAR(10))
    FROM [dbo].[JobEvents] xevent
    WHERE event.[JobId] = xevent.[JobId]
    ORDER BY xevent.Id
    FOR XML PATH(N'')) AS History
FROM [dbo].[JobEvents] event
JOIN @ids x ON x.[Id] = event.[JobId]
GROUP BY event.[JobId]";

    private readonly string _queryToPopulateIntermediaryTable;

    private readonly string _queryToDeleteDependencies;

    private readonly string _queryToDeleteJobs;

    private readonly RetentionOptions _archivingOptions;

    private readonly ReleaseRetentionPolicyOptions _policyOptions;

    private readonly IReleaseRetentionTables _database;

    private readonly IUnitOfWorkManager _unitOfWorkManager;

    private readonly IAbpSession _session;

    private readonly IUiFeatureChecker _featureChecker;

    /// <summary>
    /// Stages the finished jobs of processes whose setting archives them (older than the setting's
    /// period) into ArchivableJobs with their histories and media locations, then deletes their
    /// events and media, then the jobs, marking the staged rows Completed batch by batch.
    /// </summary>
    public JobArchiver(IOptionsMonitor<RetentionArchivingOptions> archivingOptions, IOptionsMonitor<ReleaseRetentionPolicyOptions> policyOptions, IReleaseRetentionTables database, IUnitOfWorkManager unitOfWorkManager, IUiFeatureChecker featureChecker, IAbpSession session, ILogger logger, IUiBackgroundTaskService<UiRetentionBackgroundTask> backgroundTaskService)
        : base(archivingOptions.GetReleasesOptions(), logger, backgroundTaskService)
    {
        _archivingOptions = archivingOptions.GetReleasesOptions();
        _policyOptions = policyOptions.GetReleasesOptions();
        _database = database;
        _unitOfWorkManager = unitOfWorkManager;
        _featureChecker = featureChecker;
        _session = session;

        // For a setting with a null Period and the default of 120, the cutoff is 120 days before
        // the current UTC time, so a job in state 5 that ended 121 days ago is taken and one that
        // ended 119 days ago is not. Only states 4, 5 and 6 qualify, which the history text labels
        // Faulting, Successful and Stopped. TOP(@take) caps the batch at TransferBatchSize, and
        // the final SELECT returns the number of staged ids.
        _queryToPopulateIntermediaryTable = $@"
DECLARE @ids TABLE(Id BIGINT);

WITH
    xr AS (
        SELECT rs.[ReleaseId], rs.[Id] AS [RetentionSettingId], DATEADD(DAY, -ISNULL(rs.[Period], @defaultDeletePeriod), GETUTCDATE()) AS [CutoffTime]
        FROM [dbo].[RetentionSettings] rs
        WHERE rs.[Discriminator] = 'Release' AND rs.[IsDeleted] = 0 AND rs.[TenantId] = @tenantId
        AND rs.[Action] = 1)
INSERT INTO @ids
SELECT TOP(@take) j.[Id]
FROM [dbo].[Jobs] j
JOIN xr ON j.[ReleaseId] = xr.[ReleaseId]
WHERE
j.[TenantId] = @tenantId AND
j.[State] IN (4, 5, 6) AND
j.[EndTime] < xr.[CutoffTime];

WITH history AS ({_queryToConstructHistoryWithAgg})
INSERT INTO [dbo].[ArchivableJobs](
    [Timestamp],
    [TenantId],
    [ReleaseId],
    [RetentionSettingId],
    [JobId],
    [JobKey],
    [Reference],
    [State],
    [History],
    [CreationTime],
    [StartTime],
    [EndTime],
    [ExecutionMediaStorageLocation],
    [RetentionStatus]
)
SELECT
    GETUTCDATE(),
    j.[TenantId],
    j.[ReleaseId],
    rs.[Id],
    j.[Id],
    j.[Key],
    j.[Reference],
    j.[State],
    h.[History],
    j.[CreationTime],
    j.[StartTime],
    j.[EndTime],
    sl.[StorageLocations],
    0
FROM [dbo].[Jobs] j
JOIN @ids x ON x.[Id] = j.[Id]
LEFT JOIN [dbo].[RetentionSettings] rs ON rs.[Discriminator] = 'Release' AND rs.[ReleaseId] = j.[ReleaseId] AND rs.[IsDeleted] = 0 AND rs.[TenantId] = @tenantId
LEFT JOIN history h ON h.[JobId] = j.[Id]
LEFT JOIN (
    SELECT media.[JobId] AS JobId, STRING_AGG(media.[StorageLocation], '|') AS StorageLocations
    FROM [dbo].[ExecutionMedia] media
    GROUP BY media.[JobId]) sl ON sl.[JobId] = j.[Id];

SELECT COUNT(1) FROM @ids;";

        // Collects every status 0 staged row of the tenant, not only this batch's, then deletes
        // their events and afterwards their media in chunks of 4000 with half-second pauses. Each
        // loop stops at the first delete that removes nothing.
        _queryToDeleteDependencies = @"
DECLARE @batchsize int = 4000;
DECLARE @ids TABLE(Id BIGINT);
DECLARE @deleted int = 1;

INSERT INTO @ids SELECT [JobId] FROM [dbo].[ArchivableJobs] WHERE [RetentionStatus] = 0 AND [TenantId] = @tenantId;

WHILE @deleted > 0
BEGIN
    DELETE TOP (@batchsize) [dbo].[JobEvents] WHERE [JobId] IN (SELECT * FROM @ids);
    SET @deleted = @@ROWCOUNT;
    WAITFOR DELAY '00:00:00.50';
END

SET @deleted = 1;

WHILE @deleted > 0
BEGIN
    DELETE TOP (@batchsize) [dbo].[ExecutionMedia] WHERE [JobId] IN (SELECT * FROM @ids);
    SET @deleted = @@ROWCOUNT;
    WAITFOR DELAY '00:00:00.50';
END";

        // Each pass takes 4000 staged rows and, in one transaction, deletes their jobs and sets
        // the rows to status 1, so a row is marked only together with its job's deletion. Emptying
        // @ids lets the next pass fetch new rows. For 9000 staged rows, the passes remove 4000,
        // 4000 and 1000, and then an empty pass ends the loop.
        _queryToDeleteJobs = @"
DECLARE @ids TABLE(Id BIGINT);
DECLARE @batchSize int = 4000;
DECLARE @deleted int = 1;

WHILE @deleted > 0
BEGIN
    INSERT INTO @ids SELECT TOP (@batchSize) [JobId] FROM [dbo].[ArchivableJobs]
        WHERE [RetentionStatus] = 0 AND [TenantId] = @tenantId;

    BEGIN TRANSACTION;
        DELETE [dbo].[Jobs] WHERE [Id] IN (SELECT * FROM @ids);
        SET @deleted = @@ROWCOUNT;
        UPDATE [dbo].[ArchivableJobs] SET [RetentionStatus] = 1 WHERE [JobId] IN (SELECT * FROM @ids);
        DELETE FROM @ids;
    COMMIT TRANSACTION;

    WAITFOR DELAY '00:00:00.50';
END";
    }

    /// <summary>
    /// Lists each distinct tenant and release pair in ArchivableJobs, whatever its status, read
    /// without change tracking in its own unit of work.
    /// </summary>
    protected override Task<List<ResourceIdentifier>> GetResourcesAsync(CancellationToken cancellationToken)
    {
        return _unitOfWorkManager.WithUnitOfWorkAsync(async () => await _database.ArchivableJobs.AsNoTracking()
            .Select(x => new ResourceIdentifier
            {
                TenantId = x.TenantId,
                ResourceId = x.ReleaseId,
            })
            .Distinct()
            .ToListAsync(cancellationToken));
    }

    /// <summary>
    /// Reads the feature value under this tenant's session, so a tenant passes only when its value
    /// is above 1.
    /// </summary>
    protected override async Task<bool> IsFeatureEnabledAsync(int tenantId)
    {
        using (_session.Use(tenantId, null))
        {
            return await _featureChecker.IsReleaseRetentionFeaturePhaseTwoActive();
        }
    }

    /// <summary>
    /// Returns the staged job count: 0 when nothing qualified, in which case nothing is deleted, or
    /// -1 after a duplicate-key error while staging.
    /// </summary>
    protected override async Task<int> TransferBatchAsync(int tenantId, CancellationToken cancellationToken)
    {
        int count = 0;
        await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
        {
            var parameters = new[]
            {
                SqlParametersNullSafe.Create("@take", _archivingOptions.TransferBatchSize),
                SqlParametersNullSafe.Create("@tenantId", tenantId),
                SqlParametersNullSafe.Create("@defaultDeletePeriod", _policyOptions.DefaultDeletePeriod),
            };

            try
            {
                count = await _database.BackingDatabase.SqlQuery<int>(_queryToPopulateIntermediaryTable, parameters).FirstOrDefaultAsync(cancellationToken);
            }
            catch (SqlException exc)
            {
                // Because -1 is non-zero, the delete phase still runs and clears rows that are
                // already staged and still at status 0.
                if (exc.IsDuplicateKeyException())
                {
                    count = -1;
                }
            }
        });

        if (count == 0)
        {
            return count;
        }

        // This unit of work is not transactional, so each batch transaction in the jobs script
        // commits on its own. Events and media are deleted before the jobs, and both scripts
        // select the same status 0 rows.
        await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
        {
            var parameters = new[]
            {
                SqlParametersNullSafe.Create("@tenantId", tenantId),
            };

            await _database.BackingDatabase.ExecuteSqlCommandAsync(_queryToDeleteDependencies, cancellationToken, parameters);
            await _database.BackingDatabase.ExecuteSqlCommandAsync(_queryToDeleteJobs, cancellationToken, parameters);
        }, new UnitOfWorkOptions { IsTransactional = false });

        return count;
    }
}
