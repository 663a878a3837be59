/*
 * Reads the table, column and foreign-key structure of a database, one schema at a time, inside a
 * single new unit of work. For each schema in TargetSchemas it runs the table-information query
 * and groups the column rows into TableDescription objects keyed by "[schema].[name]". It then
 * runs the relation query, attaches associations between tables found in that same dictionary, and
 * applies the exclude or target table filter. Queries come from the scripts handler and run
 * through the executor, which is built from the connection string at construction.
 */
using System.Data.Common;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.DatabaseScripts;

namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

public class DatabaseExplorer : IDatabaseExplorer
{
    private readonly DatabaseExplorerOptions _options;
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;
    private readonly IDatabaseScriptsHandler _scriptsHandler;
    /// <summary>
    /// Created once in the constructor, from the connection string and the same unit-of-work
    /// provider used in ExtractTableStructureAsync.
    /// </summary>
    private readonly ISqlQueryExecutor _queryExecutor;

    /// <summary>
    /// Defaults to the scripts handler that reads embedded resources.
    /// </summary>
    public DatabaseExplorer(DatabaseExplorerOptions options, IUnitOfWorkProvider unitOfWorkProvider, ISqlExecutorFactory sqlExecutorFactory)
        : this(options, unitOfWorkProvider, sqlExecutorFactory, new EmbeddedScriptsHandler())
    {
    }

    public DatabaseExplorer(
        DatabaseExplorerOptions options, 
        IUnitOfWorkProvider unitOfWorkProvider, 
        ISqlExecutorFactory sqlExecutorFactory, 
        IDatabaseScriptsHandler scriptsHandler)
    {
        if (options is { ConnectionString: null })
        {
            throw new ArgumentNullException(nameof(options.ConnectionString));
        }

        // Exclusion and targeting lists are mutually exclusive; if both were set, the filter would
        // apply only the exclusion list.
        if (options.ExcludedTables.Any() && options.TargetTables.Any())
        {
            throw new ArgumentException(
                $"Both {nameof(options.ExcludedTables)} and {nameof(options.TargetTables)} have values",
                nameof(options));
        }

        _options = options;
        _unitOfWorkProvider = unitOfWorkProvider;
        _scriptsHandler = scriptsHandler;
        _queryExecutor = sqlExecutorFactory.CreateExecutor(options.ConnectionString, unitOfWorkProvider);
    }

    public async Task<IEnumerable<TableDescription>> ExtractTableStructureAsync(
        CancellationToken cancellationToken = default)
    {
        var tables = new List<TableDescription>();
        // One RequiresNew unit of work spans every schema's queries and is disposed when the
        // method returns; with no target schemas the result is empty.
        using var uow = _unitOfWorkProvider.Create(TransactionOption.RequiresNew);
        foreach (var schema in _options.TargetSchemas)
        {
            var schemaTables = await GetTablesInformationAsync(schema, cancellationToken);
            // Relations run only after the tables are loaded, because associations point at the
            // TableDescription instances in this schema's dictionary.
            await GetRelationInformationAsync(schemaTables, schema, cancellationToken);
            
            // Filtering comes after relations are attached, so a table that is kept can still hold
            // associations to tables that were filtered out.
            tables.AddRange(FilterExcludedTables(schemaTables));
        }

        return tables;
    }

    private async Task<Dictionary<string, TableDescription>> GetTablesInformationAsync(
        string schema,
        CancellationToken cancellationToken)
    {
        var query = await _scriptsHandler.GetTableInformationQueryAsync(schema);
        var tableColumns = await _queryExecutor.LoadListAsync(
            query,
            CreateTableColumn,
            cancellationToken);
        var tableDictionary = new Dictionary<string, TableDescription>();
        foreach (var tableColumn in tableColumns)
        {
            // Each row describes one column; a table's TableDescription is created from its first
            // row, and later rows of that table join it under the same key.
            if (!tableDictionary.ContainsKey(TableFQN(tableColumn.Schema, tableColumn.TableName)))
            {
                var newTable = new TableDescription
                {
                    Schema = tableColumn.Schema,
                    Name = tableColumn.TableName,
                };
                tableDictionary.Add(newTable.FullTableName, newTable);
            }
            var table = tableDictionary[TableFQN(tableColumn.Schema, tableColumn.TableName)];
            // The same column can come back in several rows. The first row is kept unless a later
            // row marks the column as key; then that row replaces it at the same index. For
            // example, rows (Id, not key) then (Id, key) leave one key column Id in its first
            // position.
            if (table.Columns.Any(x => x.Name == tableColumn.Name))
            {
                if (tableColumn.IsKey)
                {
                    var existingColumn = table.Columns.First(x => x.Name == tableColumn.Name);
                    table.Columns[table.Columns.IndexOf(existingColumn)] = tableColumn; //keep the primary key attribute
                }
            }
            else
            {
                table.Columns.Add(tableColumn);
            }
        }

        return tableDictionary;
    }

    private async Task GetRelationInformationAsync(
        Dictionary<string, TableDescription> tables,
        string schema,
        CancellationToken cancellationToken)
    {
        var query = await _scriptsHandler.GetTableRelationQueryAsync(schema);
        var rawRelations = await _queryExecutor.LoadListAsync(
            query,
            CreateTableRelation,
            cancellationToken);

        foreach (var rawRelation in rawRelations)
        {
            // A relation becomes an association only when both its local and referenced tables are
            // in this schema's dictionary; any other row is skipped without error.
            if (tables.TryGetValue(TableFQN(rawRelation.Schema, rawRelation.TableName), out var localTable)
                && tables.TryGetValue(TableFQN(rawRelation.Schema, rawRelation.ReferencedTableName), out var referenceTable))
            {
                var relation = new AssociationDescription
                {
                    Reference = referenceTable,
                    FkColumn = rawRelation.ColumnName,
                    PkColumn = rawRelation.ReferencedColumn
                };

                localTable.Associations.Add(relation);
            }
        }

        foreach (var table in tables.Values)
        {
            // Comparing names alone is enough here, because both ends of every association were
            // looked up under the same schema.
            table.SelfReferencing = table.Associations.Any(x => x.Reference.Name == table.Name);
        }
    }

    /// <summary>
    /// Keys have the form "[schema].[name]", so entries in ExcludedTables or TargetTables must be
    /// written the same way, such as "[dbo].[Orders]"; with neither list set, every table is
    /// returned.
    /// </summary>
    private IEnumerable<TableDescription> FilterExcludedTables(Dictionary<string, TableDescription> schemaTables)
    {
        if (_options.ExcludedTables.Any())
        {
            return FilterExcludedTables(x => !_options.ExcludedTables.Contains(x.Key), schemaTables);
        }

        if (_options.TargetTables.Any())
        {
            return FilterExcludedTables(x => _options.TargetTables.Contains(x.Key), schemaTables);
        }

        return schemaTables.Values;
    }

    private IEnumerable<TableDescription> FilterExcludedTables(
        Func<KeyValuePair<string, TableDescription>,
        bool> filter,
        Dictionary<string, TableDescription> schemaTables)
    {
        // ToList materialises the filtered tables here rather than leaving a lazy query over the
        // dictionary.
        return schemaTables.Where(filter)
            .Select(x => x.Value)
            .ToList();
    }

    private static string TableFQN(string schema, string name)
    {
        // Must match the format of TableDescription.FullTableName, since entries are added under
        // that property and looked up with this method.
        return $"[{schema}].[{name}]";
    }

    /// <summary>
    /// The three flag columns are cast straight to bool, so the query must return non-null bit
    /// values for them. Length, precision and scale become null when their text does not parse as
    /// an int; DBNull gives empty text, which fails to parse.
    /// </summary>
    private static TableColumn CreateTableColumn(DbDataReader reader)
    {
        var column = new TableColumn
        {
            TableName = reader["TABLE_NAME"].ToString(),
            Schema = reader["TABLE_SCHEMA"].ToString(),
            Name = reader["COLUMN_NAME"].ToString(),
            IsKey = (bool) reader["IS_PRIMARY_KEY"],
            IsNullable = (bool) reader["IS_NULLABLE"],
            IsAutoGenerated = (bool) reader["IS_AUTOGENERATED"],
        };
        // DbType and ClrType are both derived from the DATA_TYPE name through SqlDbTypeConverter.
        column.Type = new ColumnType
        {
            DbTypeName = reader["DATA_TYPE"].ToString(),
            DbType = SqlDbTypeConverter.GetDbTypeFromName(reader["DATA_TYPE"].ToString()),
            MaxLength = int.TryParse(reader["CHARACTER_MAXIMUM_LENGTH"].ToString(), out var maxLength) ? maxLength : null,
            ClrType = SqlDbTypeConverter.GetClrTypeFromName(reader["DATA_TYPE"].ToString()),
            Precision = int.TryParse(reader["PRECISION"].ToString(), out var precision) ? precision : null,
            Scale = int.TryParse(reader["NUMERIC_SCALE"].ToString(), out var scale) ? scale : null,
        };
        return column;
    }

    /// <summary>
    /// A column row carries its table's name and schema, which are used only for grouping it into a
    /// table.
    /// </summary>
    private class TableColumn : ColumnDescription
    {
        public string TableName { get; set; }
        public string Schema { get; set; }
    }
    
    private static TableRelation CreateTableRelation(DbDataReader reader)
    {
        return new TableRelation
        {
            TableName = reader["TABLE_NAME"].ToString(),
            Schema = reader["TABLE_SCHEMA"].ToString(),
            ColumnName = reader["COLUMN_NAME"].ToString(),
            ReferencedTableName = reader["REFERENCED_TABLE"].ToString(),
            ReferencedColumn = reader["REFERENCED_COLUMN"].ToString()
        };
    }

    /// <summary>
    /// A raw foreign-key row. The referenced table has no schema of its own and is resolved under
    /// Schema.
    /// </summary>
    private class TableRelation
    {
        public string Schema { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public string ReferencedTableName { get; set; }
        public string ReferencedColumn { get; set; }
    }
}
