/*
 * Hard-deletes every row of an entity table whose OrganizationUnitId is in the given set, working
 * in batches. Each pass deletes at most batchSize rows inside its own new unit of work, so
 * finished batches stay committed even if a later pass fails or is cancelled. Passes repeat until
 * one affects no rows or cancellation is requested.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Transactions;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.DataAccess.Common.Helpers;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations
{
    public class DeleteFromFoldersOperation<TEntity, TPrimaryKey> where TEntity : IEntity<TPrimaryKey>
    {
        private readonly UiPathDbContext _context;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly int _batchSize;

        public DeleteFromFoldersOperation(UiPathDbContext context, IUnitOfWorkManager unitOfWorkManager, int batchSize)
        {
            _context = context;
            _unitOfWorkManager = unitOfWorkManager;
            _batchSize = batchSize;
        }

        public async Task ExecuteAsync(IEnumerable<long> organizationUnitIds)
        {
            var tableName = EntityExtensions.GetTableName<TEntity>();

            string schema = tableName.Item1;
            string table = tableName.Item2;

            // The folder ids are passed as a table-valued parameter whose values are joined
            // through the Key column. TOP(@batchSize) caps the number of rows deleted in each
            // pass.
            string cmd =
                $@"
                        DELETE TOP(@batchSize) FROM t
                        FROM [{table}].[{schema}] t
                        INNER JOIN @organizationUnitIds ou ON t.[OrganizationUnitId] = ou.[Key]";

            while (true)
            {
                int rowcount;
                // RequiresNew gives each batch its own transaction, which keeps each batch's locks
                // short. With 2500 matching rows and a batch size of 1000, the passes delete 1000,
                // 1000 and 500 rows, and a fourth pass of 0 ends the loop.
                using (var uow = _unitOfWorkManager.Begin(TransactionScopeOption.RequiresNew))
                {
                    rowcount = await _context.Database.ExecuteSqlCommandAsync(cmd,
                        StructuredParameter.CreateAsSqlParameter<long>("@organizationUnitIds", organizationUnitIds),
                        SqlParametersNullSafe.Create("@batchSize", _batchSize));

                    await uow.CompleteAsync();
                }

                // A batch size of 0 deletes nothing, so the loop stops after its first pass.
                if (rowcount <= 0)
                    break;
                if (UiCancellationTokenProvider.Current.IsCancellationRequested)
                    break;
            }
        }
    }
}
