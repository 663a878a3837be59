using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    /// <summary>
    /// A table with its filters: the count of its rows and its batches of rows after a watermark.
    /// </summary>
    public interface IFilteredTable
    {
        TableDescription TargetTable { get; }

        SqlQuery GenerateCountQuery();

        SqlQuery GenerateBatchSelectQuery(TableWatermark startAfter, int batchSize);
    }
}
