/*
 * Looks up and removes the package metadata and entry points that belong to a feed.
 * AnyPackageWithSameUniqueIdsAsync checks whether any entry point unique id is already used by a
 * differently identified package in the same tenant and feed, and returns that package's
 * identifier. SoftDeleteByFeedIdAsync first hard-deletes the entry points and then soft-deletes
 * the metadata rows. Both steps run in batches, each committed in its own new unit of work.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Transactions;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.Packages.Metadata;
using Abp.EntityFramework;
using Abp.Domain.Uow;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    public class PackageMetadataRepository : UiPathRepository<UiPackageMetadata>, IPackageMetadataRepository
    {
        private static readonly string _deleteMetadataByFeedIdSql = @"
                UPDATE TOP(@batchSize) m
                SET [IsDeleted] = 1, [DeleterUserId] = @userId, [DeletionTime] = GETUTCDATE()
                FROM [dbo].[PackageMetadata] m
                WHERE m.[FeedId] = @feedId AND m.[IsDeleted] = 0";

        private static readonly string _deleteEntryPointsSql = @"
                      DELETE TOP(@batchSize) FROM  pep
                      FROM [dbo].[PackageEntryPoints] pep
                      INNER JOIN [dbo].[PackageMetadata] pm ON pep.[PackageMetadataId] = pm.[Id]
                      WHERE pm.[FeedId] = @feedId AND pm.[IsDeleted] = 0";

        private static readonly string _qGetDifferentPackageWithSameUniqueIds = @"
                SELECT TOP 1
                    pm.Identifier
                FROM
                    @entryPointUniqueIds ids
                    JOIN PackageEntryPoints pep ON ids.[Key] = pep.UniqueId
                    JOIN PackageMetadata pm ON pep.PackageMetadataId = pm.Id
                WHERE
                    pm.TenantId = @tenantId AND pm.IsDeleted = 0
                    AND pm.FeedId = @feedId
                    AND pm.Identifier <> @packageIdentifier";

        /// <summary>
        /// Supplies CleanupBatchSize, the row limit for each batched delete and update.
        /// </summary>
        private readonly ISettingsProvider _settingsProvider;
        public PackageMetadataRepository(
            IDbContextProvider<UiPathDbContext> dbContextProvider,
            ISettingsProvider settingsProvider)
            : base(dbContextProvider)
        {
            _settingsProvider = settingsProvider;
        }

        /// <summary>
        /// Returns the identifier of another package that already owns one of the given entry point
        /// unique ids, or null when there is none. It also returns null when the id list is null or
        /// empty, without touching the database.
        /// </summary>
        public async Task<string> AnyPackageWithSameUniqueIdsAsync(Guid feedId, string packageIdentifier, IEnumerable<Guid> entryPointUniqueIds)
        {
            if (entryPointUniqueIds.IsNullOrEmpty())
            {
                return null;
            }

            // The tenant comes from the current unit of work, not from a parameter, so the query
            // is limited to that tenant's rows.
            var tenantId = UnitOfWorkManager.Current.GetTenantId().Value;

            return await Context.Database.SqlQuery<string>(
                    _qGetDifferentPackageWithSameUniqueIds,
                    SqlParametersNullSafe.Create("@tenantId", tenantId),
                    SqlParametersNullSafe.Create("@feedId", feedId),
                    SqlParametersNullSafe.Create("@packageIdentifier", packageIdentifier),
                    StructuredParameter.CreateAsSqlParameter("@entryPointUniqueIds", entryPointUniqueIds))
                .FirstOrDefaultAsync(UiCancellationTokenProvider.Current);
        }

        /// <summary>
        /// The order matters. The entry point delete finds its rows through metadata with IsDeleted
        /// = 0, so soft-deleting the metadata first would leave those entry points unmatched.
        /// </summary>
        public async Task SoftDeleteByFeedIdAsync(Guid feedId)
        {
            await DeleteEntryPointsAsync(feedId);
            await DeleteMetadataAsync(feedId);
        }

        /// <summary>
        /// Deletes entry points for the feed's live metadata in batches of CleanupBatchSize,
        /// committing each batch on its own. The loop ends after a batch that removes no rows, or
        /// when cancellation is requested between batches.
        /// </summary>
        private async Task DeleteEntryPointsAsync(Guid feedId)
        {
            var batchSize = _settingsProvider.CleanupBatchSize();

            do
            {
                int rowcount;
                // RequiresNew commits each batch on its own, so deleted rows stay gone even if a
                // later batch fails or the loop is cancelled.
                using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.RequiresNew))
                {
                    rowcount = await Context.Database.ExecuteSqlCommandAsync(_deleteEntryPointsSql, UiCancellationTokenProvider.Current,
                        SqlParametersNullSafe.Create("@feedId", feedId),
                        SqlParametersNullSafe.Create("@batchSize", batchSize));

                    await uow.CompleteAsync();
                }

                // A zero count means no entry points under live metadata remain for the feed,
                // which ends the loop.
                if (rowcount <= 0)
                {
                    // Nothing to update left
                    break;
                }
            }
            while (!UiCancellationTokenProvider.Current.IsCancellationRequested);
        }

        /// <summary>
        /// Marks the feed's metadata rows deleted in batches, using the same commit-per-batch loop
        /// as DeleteEntryPointsAsync. Without a session user, DeleterUserId is written as null.
        /// </summary>
        private async Task DeleteMetadataAsync(Guid feedId)
        {
            var batchSize = _settingsProvider.CleanupBatchSize();

            do
            {
                int rowcount;
                using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.RequiresNew))
                {
                    rowcount = await Context.Database.ExecuteSqlCommandAsync(_deleteMetadataByFeedIdSql, UiCancellationTokenProvider.Current,
                        SqlParametersNullSafe.Create("@userId", Context.AbpSession?.UserId),
                        SqlParametersNullSafe.Create("@feedId", feedId),
                        SqlParametersNullSafe.Create("@batchSize", batchSize));

                    await uow.CompleteAsync();
                }

                // Once every row has IsDeleted = 1, the filter matches nothing and the count is 0,
                // which ends the loop.
                if (rowcount <= 0)
                {
                    // Nothing to update left
                    break;
                }
            }
            while (!UiCancellationTokenProvider.Current.IsCancellationRequested);
        }
    }
}
