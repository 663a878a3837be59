/*
 * Counts the rows of an entity table whose OrganizationUnitId is in the given folder set. The set
 * is passed as a table-valued parameter and joined on its Key column. For entity types that
 * support soft delete, rows already marked deleted are left out of the count.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.Core.Providers;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations
{
    public class GetCountByFoldersOperation<TEntity, TPrimaryKey> where TEntity : IEntity<TPrimaryKey>
    {
        private readonly UiPathDbContext _context;

        public GetCountByFoldersOperation(UiPathDbContext context)
        {
            _context = context;
        }

        public async Task<int> ExecuteAsync(IEnumerable<long> organizationUnitIds)
        {
            var tableName = EntityExtensions.GetTableName<TEntity>();

            string schema = tableName.Item1;
            string table = tableName.Item2;

            string cmd =
                $@"SELECT COUNT(*)
                        FROM [{table}].[{schema}] t
                        INNER JOIN @organizationUnitIds ou ON t.[OrganizationUnitId] = ou.[Key]";

            // The filter is added only when the entity type implements ISoftDelete, since other
            // tables may have no IsDeleted column.
            if (typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity)))
            {
                cmd += " WHERE t.IsDeleted = 0";
            }

            // COUNT(*) always returns one row, so the result is 0 when nothing matches.
            return await _context.Database.SqlQuery<int>(cmd,
                StructuredParameter.CreateAsSqlParameter<long>("@organizationUnitIds", organizationUnitIds)).FirstOrDefaultAsync(UiCancellationTokenProvider.Current);
        }
    }
}
