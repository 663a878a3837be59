/*
 * Soft-deletes the entities that belong to a set of folders, in batches, together with the child
 * rows that reference them. Each round reads up to batchSize parent rows that are still undeleted,
 * then clears every listed child table for those parents, then marks the parents deleted. Marking
 * the parents is what lets the next read return new rows, so the loop ends once no undeleted
 * parents remain. Every chunk commits in its own RequiresNew unit of work, and cancellation is
 * checked between steps. If a run stops after the children are handled, those parents are still
 * undeleted and are picked up again by the next run.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.DataAccess.Common.Helpers;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations
{
    public class SoftDeleteFromFoldersOperation<TEntity, TPrimaryKey> where TEntity : IEntity<TPrimaryKey>
    {
        private readonly UiPathDbContext _context;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly int _batchSize;

        public SoftDeleteFromFoldersOperation(UiPathDbContext context, IUnitOfWorkManager unitOfWorkManager, int batchSize)
        {
            _context = context;
            _unitOfWorkManager = unitOfWorkManager;
            _batchSize = batchSize;
        }

        /// <summary>
        /// Each childEntities item pairs a child entity type with the name of its column that holds
        /// the parent Id. A null sequence skips child handling.
        /// </summary>
        public async Task ExecuteAsync(IEnumerable<long> organizationUnitIds, IEnumerable<(Type, string)> childEntities)
        {
            List<TEntity> entitiesBatch;

            // With 250 matching parents and a batch size of 100, the rounds handle 100, 100 and 50
            // parents, and a fourth read returns an empty list, which ends the loop.
            do
            {
                entitiesBatch = await GetParentEntitiesAsync(organizationUnitIds);
                if (childEntities != null && entitiesBatch.Any() && !UiCancellationTokenProvider.Current.IsCancellationRequested)
                {
                    foreach (var childTable in childEntities)
                    {
                        await ExecuteForChildTableAsync(entitiesBatch, childTable);
                    }
                }

                if (entitiesBatch.Any() && !UiCancellationTokenProvider.Current.IsCancellationRequested)
                {
                    await ExecuteForParentTableAsync(entitiesBatch);
                }

            } while (entitiesBatch.Any() && !UiCancellationTokenProvider.Current.IsCancellationRequested);
        }

        private static string GetDeleteStatement((Type, string) childTable, bool isSoftDeleteTable)
        {
            var tableInfo = EntityExtensions.GetTableName(childTable.Item1);
            var schema = tableInfo.Item1;
            var table = tableInfo.Item2;
            // Child types without ISoftDelete are physically deleted. The others get IsDeleted,
            // DeleterUserId and a UTC DeletionTime. The IsDeleted = 0 filter skips rows already
            // marked, so repeated passes reach 0 affected rows and end.
            var statement = !isSoftDeleteTable
                ? $@"DELETE TOP(@batchSize) FROM child                   
                       FROM [{table}].[{schema}] child
                       INNER JOIN @EntityIds e on child.[{childTable.Item2}] = e.[Key]"
                : $@"UPDATE TOP(@batchSize) child                     
                     SET [IsDeleted] = 1, [DeleterUserId] = @UserId, [DeletionTime] = GETUTCDATE()
                     FROM [{table}].[{schema}] child
                     INNER JOIN @EntityIds e on child.[{childTable.Item2}] = e.[Key]
                     WHERE [IsDeleted] = 0";
            return statement;
        }

        private async Task<List<TEntity>> GetParentEntitiesAsync(IEnumerable<long> organizationUnitIds)
        {
            var tableInfo = EntityExtensions.GetTableName<TEntity>();
            string schema = tableInfo.Item1;
            string table = tableInfo.Item2;

            // The query filters on t.[IsDeleted] whether or not TEntity implements ISoftDelete, so
            // the parent table must have that column.
            string cmd =
                $@"SELECT TOP(@batchSize) {EntityExtensions.GetOutputString<TEntity>("t")}
                      FROM [{table}].[{schema}] t
                      INNER JOIN @organizationUnitIds ou ON t.[OrganizationUnitId] = ou.[Key]
                      WHERE t.[IsDeleted] = 0";
            return await _context.Database.SqlQuery<TEntity>(cmd,
                StructuredParameter.CreateAsSqlParameter<long>("@organizationUnitIds", organizationUnitIds),
                SqlParametersNullSafe.Create("@batchSize", _batchSize)).ToListAsync(UiCancellationTokenProvider.Current);
        }

        private async Task ExecuteForChildTableAsync(List<TEntity> entities, (Type, string) childTable)
        {
            // Soft delete part
            bool isSoftDeleteTable = typeof(ISoftDelete).IsAssignableFrom(childTable.Item1);
            // The statement is built once and then repeated until it affects no rows.
            var cmdChild = GetDeleteStatement(childTable, isSoftDeleteTable);

            while (true)
            {
                int rowcount;
                // Each pass changes at most batchSize child rows and commits on its own before the
                // next pass starts.
                using (var uow = _unitOfWorkManager.Begin(TransactionScopeOption.RequiresNew))
                {
                    // The parent Ids of the current batch are sent as a table-valued parameter.
                    // @UserId is null when there is no session.
                    rowcount = await _context.Database.ExecuteSqlCommandAsync(cmdChild,
                        StructuredParameter.CreateAsSqlParameter<TPrimaryKey>("@EntityIds", entities.Select(e => e.Id)),
                        SqlParametersNullSafe.Create("@UserId", _context.AbpSession?.UserId),
                        SqlParametersNullSafe.Create("@batchSize", _batchSize));

                    await uow.CompleteAsync();
                }

                if (rowcount <= 0)
                    break;
                if (UiCancellationTokenProvider.Current.IsCancellationRequested)
                    break;
            }
        }

        private async Task ExecuteForParentTableAsync(List<TEntity> entities)
        {
            // Soft delete part
            using var uow = _unitOfWorkManager.Begin(TransactionScopeOption.RequiresNew);

            var tableInfo = EntityExtensions.GetTableName<TEntity>();
            string schema = tableInfo.Item1;
            string table = tableInfo.Item2;

            // No TOP is used because the Id list already holds at most batchSize parents. The
            // IsDeleted = 0 filter leaves rows already marked by someone else untouched.
            string cmd =
                $@"UPDATE t                  
                      SET [IsDeleted] = 1, [DeleterUserId] = @UserId, [DeletionTime] = GETUTCDATE()
                      FROM [{table}].[{schema}] t
                      INNER JOIN @EntityIds e on t.[Id] = e.[Key]
                      WHERE t.[IsDeleted] = 0";

            await _context.Database.ExecuteSqlCommandAsync(
                cmd,
                StructuredParameter.CreateAsSqlParameter<TPrimaryKey>("@EntityIds", entities.Select(e => e.Id)),
                SqlParametersNullSafe.Create("@UserId", _context.AbpSession?.UserId));
            // The using declaration disposes the unit of work at the end of the method, after the
            // commit.
            await uow.CompleteAsync();
        }
    }
}
