using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// Hard deletes of the deleted tenants' rows, one statement each, over the context of the
    /// current unit of work. The table names come from the schema already bracketed
    /// ([schema].[name]); the column names are bracketed here; the tenant ids are parameters.
    /// </summary>
    public class TenantTablesRepository : ITenantTablesRepository, ITransientDependency
    {
        private readonly IDbContextProvider<UiPathDbContext> _dbContextProvider;

        public TenantTablesRepository(IDbContextProvider<UiPathDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public Task<int> HardDeleteTableEntriesForTenantsAsync(string tableName, IList<int> tenantIds)
        {
            return ExecuteAsync(ids => $"DELETE FROM {tableName} WHERE [TenantId] IN ({ids})", tenantIds);
        }

        public Task<int> HardDeleteTableEntriesForTenantsAsync(string tableName, string referenceTable, string referenceFkColumn, string referencePkColumn, IList<int> tenantIds)
        {
            return ExecuteAsync(ids => $"DELETE FROM {tableName} WHERE {Quote(referenceFkColumn)} IN (SELECT {Quote(referencePkColumn)} FROM {referenceTable} WHERE [TenantId] IN ({ids}))", tenantIds);
        }

        public Task<int> HardDeleteTenantsByIdAsync(IList<int> tenantIds)
        {
            return ExecuteAsync(ids => $"DELETE FROM [Tenants] WHERE [Id] IN ({ids})", tenantIds);
        }

        private static string Quote(string name) => "[" + name.Replace("]", "]]") + "]";

        /// <summary>
        /// The statement with one parameter (@p0, @p1, ...) per tenant id in its IN list.
        /// </summary>
        private Task<int> ExecuteAsync(Func<string, string> sql, IList<int> tenantIds)
        {
            var ids = string.Join(", ", tenantIds.Select((_, i) => "@p" + i));
            return _dbContextProvider.GetDbContext().Database.ExecuteSqlCommandAsync(sql(ids), tenantIds.Cast<object>().ToArray());
        }
    }
}
