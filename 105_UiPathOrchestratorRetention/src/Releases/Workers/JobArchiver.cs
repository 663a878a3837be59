using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Microsoft.Data.SqlClient;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Abstractions.Models;

namespace UiPath.Orchestrator.Retention.Releases.Workers;

public class JobArchiver : BaseRetentionPolicyWorker<ReleaseArchiveRetentionPolicyTaskHandler>, IArchiver
{
    /// <summary>
    /// Builds one text history per job from its events, joined with carriage returns; STRING_AGG
    /// gives no order guarantee here.
    /// </summary>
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

    /// <summary>
    /// Alternative to the aggregate query using FOR XML PATH, ordering events by Id and ending each
    /// line with a line feed.
    /// </summary>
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

    protected override Task<List<ResourceIdentifier>> GetResourcesAsync(CancellationToken cancellationToken)
    {
        // Distinct tenant and release pairs, so each release with archivable jobs is processed
        // once per tenant.
        return _unitOfWorkManager.WithUnitOfWorkAsync(async () => await _database.ArchivableJobs.AsNoTracking()
            .Select(x => new ResourceIdentifier
            {
                TenantId = x.TenantId,
                ResourceId = x.ReleaseId,
            })
            .Distinct()
            .ToListAsync(cancellationToken));
    }

    protected override async Task<bool> IsFeatureEnabledAsync(int tenantId)
    {
        // Features are checked in the scope of the given tenant, so one tenant's phase does not
        // apply to another.
        using (_session.Use(tenantId, null))
        {
            // Archiving runs only in phase two, not just when the feature is active.
            return await _featureChecker.IsReleaseRetentionFeaturePhaseTwoActive();
        }
    }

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
                // Returns the number of rows staged; zero means nothing is left to archive for
                // this tenant.
                count = await _database.BackingDatabase.SqlQuery<int>(_queryToPopulateIntermediaryTable, parameters).FirstOrDefaultAsync(cancellationToken);
            }
            catch (SqlException exc)
            {
                // A duplicate key means rows are already staged, so -1 lets the deletes below
                // still run for them; other SQL errors leave count at 0 and stop the batch.
                if (exc.IsDuplicateKeyException())
                {
                    count = -1;
                }
            }
        });

        // Stop here when nothing was staged, so the delete steps never run on an empty batch.
        if (count == 0)
        {
            return count;
        }

        // Dependencies are deleted before jobs so that job rows are no longer referenced when
        // removed; the two steps are not in one transaction, so a failure between them leaves jobs
        // whose dependencies are already gone.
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
