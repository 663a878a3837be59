using UiPath.DatabaseOperations.DataMigration.QueryGenerator;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions;

namespace UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator
{
    /// <summary>
    /// A table to export with the filters added to it, on its own columns or on the columns of the
    /// tables it references; its queries come from the query context of part 164's query generator,
    /// and its batches resume after the last primary key read.
    /// </summary>
    public class TableFilterBuilder : IFilterBuilder
    {
        private readonly TableQueryContext _context;

        public TableFilterBuilder(TableDescription targetTable)
        {
            TargetTable = targetTable ?? throw new ArgumentNullException(nameof(targetTable));
            _context = QueryBuilder.ForTable(targetTable);
        }

        public TableDescription TargetTable { get; }

        public void AddFilter(string columnName, Func<FilterInfo, string> filterBuilder, object value) =>
            _context.WhereColumn(columnName, filterBuilder, value);

        public void AddAssociationFilter(string referencedTableName, string columnNme, Func<FilterInfo, string> filterBuilder, object value) =>
            _context.WhereAssociationColumn(referencedTableName, columnNme, filterBuilder, value);

        public void AddFilter(Func<TableDescription, ColumnDescription> selector, Func<FilterInfo, string> filterBuilder, object value) =>
            AddFilter(selector(TargetTable)?.Name, filterBuilder, value);

        public void AddAssociationFilter(
            Func<IEnumerable<AssociationDescription>, (AssociationDescription, ColumnDescription)> selector,
            Func<FilterInfo, string> filterBuilder,
            object value)
        {
            var (association, column) = selector(TargetTable.Associations);
            AddAssociationFilter(association?.Reference.Name, column?.Name, filterBuilder, value);
        }

        public SqlQuery GenerateCountQuery() => Build().GenerateCountQuery();

        public SqlQuery GenerateSelectQuery() => Build().GenerateSelectQuery();

        public SqlQuery GenerateBatchSelectQuery<TKey>(TKey startAfter, int batchSize)
        {
            var primaryKey = TargetTable.PrimaryKey()
                ?? throw new InvalidOperationException($"Table {TargetTable.FullTableName} has no primary key to read it in batches");
            var watermark = TableWatermark.ForTable(TargetTable)
                .GenerateNextWatermark(new Dictionary<string, object> { [primaryKey.Name] = startAfter });
            return Build().GenerateBatchSelectQuery(watermark, batchSize);
        }

        private FilteredTable Build() => (FilteredTable)_context.Build();
    }
}
