using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// Hard deletes of the rows of deleted tenants; each call answers the number of rows deleted.
    /// </summary>
    public interface ITenantTablesRepository
    {
        /// <summary>
        /// The rows of a table with a TenantId column that belong to the tenants.
        /// </summary>
        Task<int> HardDeleteTableEntriesForTenantsAsync(string tableName, IList<int> tenantIds);

        /// <summary>
        /// The rows of a table without a TenantId column whose foreign key column points at a row
        /// of the reference table that belongs to the tenants.
        /// </summary>
        Task<int> HardDeleteTableEntriesForTenantsAsync(string tableName, string referenceTable, string referenceFkColumn, string referencePkColumn, IList<int> tenantIds);

        /// <summary>
        /// The tenants' own rows.
        /// </summary>
        Task<int> HardDeleteTenantsByIdAsync(IList<int> tenantIds);
    }
}
