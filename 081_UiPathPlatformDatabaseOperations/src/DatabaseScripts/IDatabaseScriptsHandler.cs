/*
 * Contract for supplying the table-information and table-relation queries, each bound to one
 * schema.
 */
using UiPath.Platform.DatabaseOperations.Core.DataAccess;

namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.DatabaseScripts
{
    public interface IDatabaseScriptsHandler
    {
        Task<SqlQuery> GetTableInformationQueryAsync(string schema);
        Task<SqlQuery> GetTableRelationQueryAsync(string schema);
    }
}
