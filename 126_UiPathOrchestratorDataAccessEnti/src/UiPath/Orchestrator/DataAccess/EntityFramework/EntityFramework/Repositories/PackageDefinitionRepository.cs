/*
 * Keeps the latest-version flags on package definition rows up to date and soft-deletes those
 * rows, using raw SQL through the Entity Framework context. UpdateLatestAsync first clears the old
 * flags for one package id in a feed. It then sets all four flags on the highest listed row and
 * fills any flags still missing with narrower queries. Each UPDATE returns the flags it set as a
 * bitmask, and those are OR-ed into a LatestColumns value. SoftDeleteByFeedIdAsync marks a feed's
 * rows deleted in batches, committing each batch in its own new unit of work until none are left
 * or cancellation is requested.
 */
using Abp.Domain.Uow;
using Abp.EntityFramework;
using System;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    public class PackageDefinitionRepository : UiPathRepository<UiPackageDefinition>, IPackageDefinitionRepository
    {
        /// <summary>
        /// The bit values line up with the SQL OUTPUT expressions: POWER(2 * flag, n) gives 2^n
        /// when the flag is 1 and 0 when it is 0. So SemVer2IsAbsoluteLatest=2, SemVer2IsLatest=4,
        /// SemVer1IsAbsoluteLatest=8, SemVer1IsLatest=16, and All=30.
        /// </summary>
        [Flags]
        private enum LatestColumns
        {
            None = 0,
            SemVer1IsAbsoluteLatest = 1 << 3,
            SemVer1IsLatest = 1 << 4,
            SemVer2IsAbsoluteLatest = 1 << 1,
            SemVer2IsLatest = 1 << 2,
            All = SemVer2IsAbsoluteLatest | SemVer2IsLatest | SemVer1IsAbsoluteLatest | SemVer1IsLatest,
        }

        /// <summary>
        /// For each tenant, feed and normalized id, takes the maximum ComparableVersion over
        /// non-deleted rows and sets both absolute flags on every non-deleted row at that version.
        /// A null TenantId is matched to a null TenantId explicitly, because plain equality never
        /// matches two nulls. This query only sets flags to 1 and never clears any.
        /// </summary>
        private const string _updateAllAbsoluteLatestQuery = @"
                UPDATE packages
                SET packages.[SemVer1IsAbsoluteLatest] = 1,
                    packages.[SemVer2IsAbsoluteLatest] = 1
                FROM (SELECT [TenantId], [FeedId], [NormalizedId], MAX([ComparableVersion]) AS [AbsoluteLatest]
                    FROM [dbo].[PackageDefinitions]
                    WHERE [IsDeleted] = 0
                    GROUP BY [TenantId], [FeedId], [NormalizedId]) latest
                JOIN [dbo].[PackageDefinitions] packages
                    ON (packages.[TenantId] = latest.[TenantId] OR (packages.[TenantId] IS NULL AND latest.[TenantId] IS NULL))
                    AND packages.[FeedId] = latest.[FeedId]
                    AND packages.[NormalizedId] = latest.[NormalizedId]
                    AND packages.[ComparableVersion] = latest.[AbsoluteLatest]
                WHERE packages.[IsDeleted] = 0";

        /// <summary>
        /// Same grouping as the absolute query, but the final filter drops prerelease rows. The
        /// maximum is taken over stable rows only, so the highest stable version gets the latest
        /// flags even when a prerelease is higher.
        /// </summary>
        private const string _updateAllLatestQuery = @"
                UPDATE packages
                SET packages.[SemVer1IsLatest] = 1,
                    packages.[SemVer2IsLatest] = 1
                FROM (SELECT [TenantId], [FeedId], [NormalizedId], MAX([ComparableVersion]) AS [Latest]
                    FROM [dbo].[PackageDefinitions]
                    WHERE [IsDeleted] = 0 AND [IsPrerelease] = 0
                    GROUP BY [TenantId], [FeedId], [NormalizedId]) latest
                JOIN [dbo].[PackageDefinitions] packages
                    ON (packages.[TenantId] = latest.[TenantId] OR (packages.[TenantId] IS NULL AND latest.[TenantId] IS NULL))
                    AND packages.[FeedId] = latest.[FeedId]
                    AND packages.[NormalizedId] = latest.[NormalizedId]
                    AND packages.[ComparableVersion] = latest.[Latest]
                WHERE packages.[IsDeleted] = 0 AND packages.[IsPrerelease] = 0";

        /// <summary>
        /// Supplies CleanupBatchSize, the row limit for each batched soft-delete statement.
        /// </summary>
        private readonly ISettingsProvider _settingsProvider;

        public PackageDefinitionRepository(IDbContextProvider<UiPathDbContext> dbContextProvider, ISettingsProvider settingsProvider)
            : base(dbContextProvider)
        {
            _settingsProvider = settingsProvider;
        }

        private const string _softDeleteQuery = @"
            UPDATE dbo.[PackageDefinitions]
            SET [IsDeleted] = 1, [DeleterUserId] = @userId, [DeletionTime] = GETUTCDATE()
            OUTPUT inserted.*
            WHERE [FeedId] = @feedId AND [NormalizedId] = @identifier AND [NormalizedVersion] = @version AND [IsDeleted] = 0";

        /// <summary>
        /// Soft-deletes one version of one package in a feed and returns the row as it looks after
        /// the update. Returns null when no matching non-deleted row exists, including a second
        /// call for the same version.
        /// </summary>
        public async Task<UiPackageDefinition> SoftDeleteAsync(Guid feedId, string identifier, string version, CancellationToken token = default)
        {
            // A session without a user passes a null user id, and SqlParametersNullSafe builds the
            // parameter for it, so DeleterUserId may be stored as null.
            var userId = Context.AbpSession.UserId;
            var userIdParameter = SqlParametersNullSafe.Create("@userId", userId);
            var feedIdParameter = SqlParametersNullSafe.Create("@feedId", feedId);
            var identifierParameter = SqlParametersNullSafe.Create("@identifier", identifier);
            var versionParameter = SqlParametersNullSafe.Create("@version", version);

            // OUTPUT inserted.* returns the updated columns from the same statement, so no second
            // read is needed to get the deleted row.
            return await Context.Database.SqlQuery<UiPackageDefinition>(_softDeleteQuery, feedIdParameter, userIdParameter, identifierParameter, versionParameter)
                .FirstOrDefaultAsync(token);
        }

        private const string _softDeleteByFeedIdQuery = @"
                UPDATE TOP(@batchSize) [dbo].[PackageDefinitions]
                SET [IsDeleted] = 1, [DeleterUserId] = @UserId, [DeletionTime] = GETUTCDATE()
                WHERE [FeedId] = @FeedId AND [IsDeleted] = 0";

        /// <summary>
        /// Each loop pass marks at most batchSize rows deleted and commits them on their own. For
        /// example, 2500 rows with a batch size of 1000 take passes of 1000, 1000 and 500, then a
        /// fourth pass that affects 0 rows and ends the loop.
        /// </summary>
        public async Task SoftDeleteByFeedIdAsync(Guid feedId)
        {
            var batchSize = _settingsProvider.CleanupBatchSize();

            do
            {
                int rowcount;
                // RequiresNew gives each batch its own transaction, so batches already committed
                // stay deleted if a later batch fails or the loop is cancelled.
                using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.RequiresNew))
                {
                    rowcount = await Context.Database.ExecuteSqlCommandAsync(_softDeleteByFeedIdQuery, UiCancellationTokenProvider.Current,
                        SqlParametersNullSafe.Create("@UserId", Context.AbpSession?.UserId),
                        SqlParametersNullSafe.Create("@FeedId", feedId),
                        SqlParametersNullSafe.Create("@batchSize", batchSize));

                    await uow.CompleteAsync();
                }

                // Zero affected rows means no non-deleted rows remain for this feed. Checking the
                // count here stops the loop even if cancellation is never requested.
                if (rowcount <= 0)
                {
                    // Nothing to update left
                    break;
                }
            }
            while (!UiCancellationTokenProvider.Current.IsCancellationRequested);
        }

        /// <summary>
        /// Recomputes the four latest flags for the package's id within its feed after that package
        /// was added, changed or deleted. The steps are: clear the old flags, set flags on the
        /// highest listed row, then fill any missing flags from the best row that qualifies for
        /// each.
        /// </summary>
        public async Task UpdateLatestAsync(UiPackageDefinition package, CancellationToken token = default)
        {
            // A caller that passes no token gets the ambient cancellation token instead.
            if (token == default)
            {
                token = UiCancellationTokenProvider.Current;
            }

            var columnsUpdated = LatestColumns.None;

            // Flags pre-set here are left out of the clear statement's OR conditions and make the
            // matching fallback steps below skip. A prerelease package pre-sets both stable-only
            // flags.
            if (package.IsPrerelease)
            {
                columnsUpdated |= LatestColumns.SemVer2IsLatest | LatestColumns.SemVer1IsLatest;
            }

            // A SemVer2 package pre-sets both SemVer1 flags in the same way.
            if (package.IsSemVer2)
            {
                columnsUpdated |= LatestColumns.SemVer1IsAbsoluteLatest | LatestColumns.SemVer1IsLatest;
            }

            // Matches the NormalizedId column, which the SQL compares directly, so the identifier
            // is lowercased with culture-invariant rules first.
            var normalizedId = package.Identifier.ToLowerInvariant();

            // First clear up old latest markers
            var cleared = await Context.Database.ExecuteSqlCommandAsync($@"UPDATE p
                    SET
                        SemVer1IsAbsoluteLatest = 0,
                        SemVer1IsLatest = 0,
                        SemVer2IsAbsoluteLatest = 0,
                        SemVer2IsLatest = 0
                    FROM dbo.PackageDefinitions p WITH (ROWLOCK, INDEX(IX_PackageDefinitions_IsDeleted_FeedId_NormalizedId_ComparableVersion))
                    WHERE FeedId = @feedId AND NormalizedId = @packageId AND IsDeleted = 0
                        AND (SemVer2IsAbsoluteLatest = 1"
                + (columnsUpdated.HasFlag(LatestColumns.SemVer2IsLatest) ? string.Empty : " OR SemVer2IsLatest = 1")
                + (columnsUpdated.HasFlag(LatestColumns.SemVer1IsAbsoluteLatest) ? string.Empty : " OR SemVer1IsAbsoluteLatest = 1")
                + (columnsUpdated.HasFlag(LatestColumns.SemVer1IsLatest) ? string.Empty : " OR SemVer1IsLatest = 1") + ")"
                , token, new SqlParameter("@feedId", package.FeedId), new SqlParameter("@packageId", normalizedId));

            // Chooses the single listed, non-deleted row with the highest ComparableVersion and
            // gives it each flag its own properties allow. For example, a stable SemVer1 row gets
            // all four flags and outputs 2+4+8+16=30. A prerelease SemVer1 row gets only the two
            // absolute flags and outputs 2+8=10.
            const string getColumnsToSet = @"UPDATE TOP (1) dbo.PackageDefinitions WITH (ROWLOCK)
                    SET 
                        SemVer2IsAbsoluteLatest = 1,
                        SemVer2IsLatest = CASE WHEN IsPrerelease = 0 THEN 1 ELSE 0 END, -- Only when package is not prerelease
                        SemVer1IsAbsoluteLatest = CASE WHEN IsSemVer2 = 0 THEN 1 ELSE 0 END, -- Only when package is not semver 2
                        SemVer1IsLatest = CASE WHEN IsPrerelease = 0 AND IsSemVer2 = 0 THEN 1 ELSE 0 END -- Only when package is neither prerelease nor semver2
                    OUTPUT POWER(2 * inserted.SemVer2IsAbsoluteLatest, 1) + POWER(2 * inserted.SemVer2IsLatest, 2) 
                         + POWER(2 * inserted.SemVer1IsAbsoluteLatest, 3) + POWER(2 * inserted.SemVer1IsLatest, 4)
                    WHERE Id IN (
                        SELECT TOP 1 Id 
                        FROM dbo.PackageDefinitions WITH (UPDLOCK, INDEX(IX_PackageDefinitions_IsDeleted_FeedId_NormalizedId_ComparableVersion))
                        WHERE FeedId = @feedId AND NormalizedId = @packageId AND Listed = 1 AND IsDeleted = 0
                        ORDER BY ComparableVersion DESC)";

            // Starts from the pre-set flags so that the columns they name count as already
            // handled.
            var updated = columnsUpdated;

            // FirstOrDefaultAsync yields LatestColumns.None (0) when no listed, non-deleted row
            // exists, so updated then keeps only the pre-set flags.
            updated |= await Context.Database.SqlQuery<LatestColumns>(getColumnsToSet,
                    new SqlParameter("@feedId", package.FeedId), new SqlParameter("@packageId", normalizedId)).FirstOrDefaultAsync(token);

            // && binds tighter than ||. The method stops either when the package is not deleted
            // and the clear touched no rows, or when every flag is already accounted for.
            if (!package.IsDeleted && cleared == 0 || updated == LatestColumns.All)
            {
                return;
            }

            // The top row was a prerelease, so the stable flags go to the highest listed stable
            // row. For example, after the top row output 10, this step outputs 4+16=20 for a
            // stable SemVer1 row, and updated becomes 30.
            if (!updated.HasFlag(LatestColumns.SemVer2IsLatest))
            {
                const string getSemVer2ToSet = @"UPDATE TOP (1) dbo.PackageDefinitions WITH (ROWLOCK)
                        SET 
                            SemVer2IsLatest = 1,
                            SemVer1IsLatest = CASE WHEN IsSemVer2 = 0 THEN 1 ELSE 0 END -- Only when package is not semver2
                        OUTPUT POWER(2 * inserted.SemVer2IsLatest, 2) + POWER(2 * inserted.SemVer1IsLatest, 4)
                        WHERE Id IN (
                            SELECT TOP 1 Id 
                            FROM dbo.PackageDefinitions WITH (UPDLOCK, INDEX(IX_PackageDefinitions_IsDeleted_FeedId_NormalizedId_ComparableVersion))
                            WHERE FeedId = @feedId AND NormalizedId = @packageId AND Listed = 1 AND IsDeleted = 0 AND IsPrerelease = 0
                            ORDER BY ComparableVersion DESC)";

                updated |= await Context.Database.SqlQuery<LatestColumns>(getSemVer2ToSet,
                            new SqlParameter("@feedId", package.FeedId), new SqlParameter("@packageId", normalizedId)).FirstOrDefaultAsync(token);
            }

            // The top row was SemVer2, so SemVer1IsAbsoluteLatest goes to the highest listed
            // SemVer1 row. That row also gets SemVer1IsLatest when it is not a prerelease.
            if (!updated.HasFlag(LatestColumns.SemVer1IsAbsoluteLatest))
            {
                const string getSemVer1AbsoluteToSet = @"UPDATE TOP (1) dbo.PackageDefinitions WITH (ROWLOCK)
                    SET 
                        SemVer1IsAbsoluteLatest = 1,
                        SemVer1IsLatest = CASE WHEN IsPrerelease = 0 THEN 1 ELSE 0 END -- Only when package is not prerelease
                    OUTPUT POWER(2 * inserted.SemVer1IsAbsoluteLatest, 3) + POWER(2 * inserted.SemVer1IsLatest, 4)
                    WHERE Id IN (
                        SELECT TOP 1 Id 
                        FROM dbo.PackageDefinitions WITH (UPDLOCK, INDEX(IX_PackageDefinitions_IsDeleted_FeedId_NormalizedId_ComparableVersion))
                        WHERE FeedId = @feedId AND NormalizedId = @packageId AND Listed = 1 AND IsDeleted = 0 AND IsSemVer2 = 0
                        ORDER BY ComparableVersion DESC)";

                updated |= await Context.Database.SqlQuery<LatestColumns>(getSemVer1AbsoluteToSet,
                            new SqlParameter("@feedId", package.FeedId), new SqlParameter("@packageId", normalizedId)).FirstOrDefaultAsync(token);
            }

            // Only a row that is both stable and SemVer1 can carry this flag, so the filter
            // requires both.
            if (!updated.HasFlag(LatestColumns.SemVer1IsLatest))
            {
                const string getSemVer1ToSet = @"UPDATE TOP (1) dbo.PackageDefinitions WITH (ROWLOCK)
                    SET 
                        SemVer1IsLatest = 1
                    OUTPUT POWER(2 * inserted.SemVer1IsLatest, 4)
                    WHERE Id IN (
                        SELECT TOP 1 Id 
                        FROM dbo.PackageDefinitions WITH (UPDLOCK, INDEX(IX_PackageDefinitions_IsDeleted_FeedId_NormalizedId_ComparableVersion))
                        WHERE FeedId = @feedId AND NormalizedId = @packageId AND Listed = 1 AND IsDeleted = 0 AND IsSemVer2 = 0 AND IsPrerelease = 0
                        ORDER BY ComparableVersion DESC)";

                // This is the last step, so its output bitmask is not merged into updated.
                await Context.Database.SqlQuery<LatestColumns>(getSemVer1ToSet,
                            new SqlParameter("@feedId", package.FeedId), new SqlParameter("@packageId", normalizedId)).FirstOrDefaultAsync(token);
            }
        }

        /// <summary>
        /// Runs the stable query before the absolute one. Neither clears existing flags, so any
        /// flags that are already set stay set.
        /// </summary>
        public async Task UpdateAllLatestAsync()
        {
            await Context.Database.ExecuteSqlCommandAsync(_updateAllLatestQuery, UiCancellationTokenProvider.Current);
            await Context.Database.ExecuteSqlCommandAsync(_updateAllAbsoluteLatestQuery, UiCancellationTokenProvider.Current);
        }
    }
}
