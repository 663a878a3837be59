/*
 * Entry point that starts a query context for one table description.
 */
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    public static class QueryBuilder
    {
        public static TableQueryContext ForTable(TableDescription targetTable)
        {
            return new TableQueryContext(targetTable);
        }
    }
}
