/*
 * A table together with its filters that can produce SQL queries: a count, a full select, and a
 * batch select parameterized by a starting key and a batch size.
 */
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator
{
    public interface IFilteredTable
    {
        SqlQuery GenerateCountQuery();

        SqlQuery GenerateSelectQuery();

        SqlQuery GenerateBatchSelectQuery<TKey>(TKey startAfter, int batchSize);

        TableDescription TargetTable { get; }
    }
}
