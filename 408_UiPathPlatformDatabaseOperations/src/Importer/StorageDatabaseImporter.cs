/*
 * Imports an exported data set from blob storage into a SQL Server database, processing one table
 * and one export file at a time. The metadata comes from the import resiliency layer or, when that
 * returns none, from a metadata blob. Each file's rows are bulk-copied into a global temporary
 * table. Large-value placeholders are replaced with the contents of their external blobs, and
 * foreign keys are rewritten through mapping tables. The rows are then inserted into the target
 * table. Each file runs in its own unit of work. Self-referencing keys of tables without Guid keys
 * get a final pass once all of the table's files are loaded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.DataMigration.DatabaseScripts;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions;
using Castle.Core.Logging;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Importer
{
    /// <summary>
    /// Settings read in the constructor and during import. DatabaseConnectionString builds the SQL
    /// executor and selects the connection taken from each unit of work. StorageType and
    /// StorageConnectionString choose the storage reader. ContainerName locates the metadata blob.
    /// </summary>
    public class StorageDatabaseImporterConfiguration
    {
        public string DatabaseConnectionString { get; set; }
        public string StorageConnectionString { get; set; }
        public string StorageType { get; set; }
        public string ContainerName { get; set; }
    }

    /// <summary>
    /// Every field is readonly and set once in the constructor, so per-import data travels only
    /// through method arguments.
    /// </summary>
    internal class StorageDatabaseImporter : IDatabaseImporter
    {
        /// <summary>
        /// Format for temp table names: {0} is the table name and {1} the export identifier, so
        /// table Users in export exp1 gives ##Users_exp1. The leading ## makes SQL Server create a
        /// global temporary table, which other sessions can see while it exists.
        /// </summary>
        private const string TemporaryTableTemplateName = "##{0}_{1}";

        /// <summary>
        /// Configuration required to setup the importer.
        /// </summary>
        private readonly StorageDatabaseImporterConfiguration _configuration;

        /// <summary>
        /// Creates a new uow when needed.
        /// </summary>
        private readonly IUnitOfWorkProvider _unitOfWorkProvider;

        /// <summary>
        /// Adds resiliency support for import operations.
        /// </summary>
        private readonly IImportResiliency _importResiliency;

        /// <summary>
        /// Castle.Core logger.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Reads exported data from the configured storage.
        /// </summary>
        private readonly IStorageReader _storageReader;

        /// <summary>
        /// Executes queries against the specified database.
        /// </summary>
        private readonly ISqlQueryExecutor _sqlExecutor;

        /// <summary>
        /// Creates scripts needed dynamically for the import task.
        /// </summary>
        private readonly ImporterScriptsHandler _scriptsHandler;

        /// <summary>
        /// Builds the SQL executor from the database connection string and the unit-of-work
        /// provider, and the storage reader from StorageType and StorageConnectionString. Both are
        /// reused for every import run on this instance.
        /// </summary>
        public StorageDatabaseImporter(
            StorageDatabaseImporterConfiguration configuration,
            IUnitOfWorkProvider unitOfWorkProvider,
            IImportResiliency importResiliency,
            ISqlExecutorFactory sqlExecutorFactory,
            IStorageHandlerResolver storageHandlerResolver,
            ILogger logger)
        {
            _configuration = configuration;
            _unitOfWorkProvider = unitOfWorkProvider;
            _importResiliency = importResiliency;
            _logger = logger;
            _sqlExecutor = sqlExecutorFactory.CreateExecutor(configuration.DatabaseConnectionString, unitOfWorkProvider);
            _storageReader = storageHandlerResolver.CreateReader(configuration.StorageType, configuration.StorageConnectionString);
            _scriptsHandler = new ImporterScriptsHandler();
        }

        /// <summary>
        /// Runs a whole import for one export. It restores the metadata and stores the initial
        /// mappings, then processes tables in the order targetTables enumerates them. A referenced
        /// table therefore has to come earlier, or be covered by the initial mappings, for
        /// UpdateReferencesAsync to find its mappings. Throws ArgumentException for a blank
        /// identifier and InvalidOperationException when a foreign key value has no mapping.
        /// </summary>
        public async Task ImportDataAsync(string exportIdentifier, IOrderedTables targetTables, IEnumerable<ImportMapping> initialMappings, CancellationToken cancellationToken)
        {
            // Checked before any metadata or mapping work, since the identifier also names the
            // temp tables and the metadata blob key.
            if (string.IsNullOrWhiteSpace(exportIdentifier))
            {
                throw new ArgumentException(
                    $"The export identifier should not be null, empty or composed only of white-space characters",
                    nameof(exportIdentifier));
            }

            (ExportMetadata metadata, IOrderedTables tableDescriptions) = await RestoreOrBeginImportAsync(
                exportIdentifier,
                targetTables,
                initialMappings,
                cancellationToken);

            foreach (TableDescription table in tableDescriptions)
            {
                // Finds this table's entry in the export metadata; a null result means nothing was
                // exported for it, and the table is left untouched.
                TableMetadata tableMetadata = metadata.GetExportForTable(table);
                if (tableMetadata is not null)
                {
                    // Each export file is a separate batch with its own unit of work, connection
                    // data, temp table and bulk copy. When a later file fails, the earlier files
                    // have already had their units of work completed.
                    foreach (ExportFile exportFile in tableMetadata.ExportFiles)
                    {
                        using IUnitOfWork uow = _unitOfWorkProvider.Create(TransactionOption.Required);
                        // The connection and transaction tied to this unit of work; the bulk copy
                        // below casts this same pair to SqlConnection and SqlTransaction, so the
                        // copy runs inside the unit's transaction.
                        Core.Transactions.DbConnectionData connection = await uow.GetDbConnectionDataAsync(_configuration.DatabaseConnectionString, cancellationToken);
                        // Opened only when the connection data reports it is not open yet.
                        if (!connection.OpenedConnection)
                        {
                            await connection.OpenAsync(cancellationToken);
                        }

                        // Creates a temp table with the table's columns and types (see
                        // BuildColumnByColumnSql), named from the table and the export identifier.
                        string tempTable = await PrepareTempTableAsync(exportIdentifier, table, cancellationToken);

                        // Runs on the unit of work's connection and transaction. EnableStreaming
                        // makes SqlBulkCopy read from the data reader as it sends, instead of
                        // buffering the reader's rows first.
                        using (SqlBulkCopy bulkCopy = new((SqlConnection)connection.Connection, SqlBulkCopyOptions.KeepIdentity, (SqlTransaction)connection.Transaction) { EnableStreaming = true })
                        {
                            // The whole export file is read into one list of rows, each row a
                            // column-name-to-value dictionary, before the copy starts.
                            var result = await _storageReader.GetBlobDataAsync<IList<Dictionary<string, object>>>(
                                exportFile.Location,
                                cancellationToken);

                            // The name is bracket-quoted with any ] doubled, so ##a]b_exp1 becomes
                            // [##a]]b_exp1], the same quoting used when the table was created.
                            bulkCopy.DestinationTableName = $"[{tempTable.Replace("]", "]]")}]";
                            // Wraps the rows together with the table description as the reader
                            // that the bulk copy consumes, and disposes it once the copy finishes.
                            using (BatchDataReader dataReader = new(table, result.Result))
                            {
                                await bulkCopy.WriteToServerAsync(dataReader, cancellationToken);
                            }
                        }

                        // MaxLength -1 marks (max) columns. Their placeholders are swapped for the
                        // external file contents before references are rewritten and rows are
                        // moved.
                        if (table.Columns.Any(x => x.Type.MaxLength == -1))
                        {
                            await ProcessExternalColumnsAsync(
                                table,
                                tempTable,
                                tableMetadata.ExternalFiles,
                                cancellationToken);
                        }

                        // For any association that points from this table to another, point the FK to the mapped value of the target table
                        foreach (AssociationDescription association in table.AssociationsToOthers())
                        {
                            // Throws before any update when a foreign key value lacks a mapping,
                            // so this file's unit of work is never completed.
                            await UpdateReferencesAsync(exportIdentifier, tempTable, association, cancellationToken);
                        }

                        // Note: self referencing tables are taken care of with guids and we don't need the second pass
                        if (table.PrimaryKey().Type.ClrType != typeof(Guid))
                        {
                            // For any association that points from this table to itself, point the FK to the mapped value of the target table
                            foreach (AssociationDescription association in table.AssociationsToSelf())
                            {
                                // Runs for each file before the move, because
                                // MoveToTargetTableAsync leaves self-referencing FK columns out of
                                // its insert. Their values are applied by
                                // UpdateSelfReferencesAsync after all of the table's files are in.
                                await ProcessSelfReferencesAsync(exportIdentifier, table, association, tempTable, cancellationToken);
                            }
                        }

                        // Inserts the prepared rows from the temp table into the real table,
                        // passing the table's mapping table to the insert script.
                        await MoveToTargetTableAsync(exportIdentifier, table, tempTable, cancellationToken);
                        // Reached only when every step above succeeded for this file.
                        await uow.CompleteAsync(cancellationToken);
                    }

                    // Note: self referencing tables are taken care of with guids and we don't need the second pass
                    if (table.PrimaryKey().Type.ClrType != typeof(Guid))
                    {
                        // Runs once per self association after all of the table's files are in.
                        // This lets a row point to a row that came in from a later file.
                        foreach (AssociationDescription associationDescription in table.AssociationsToSelf())
                        {
                            await UpdateSelfReferencesAsync(exportIdentifier, table, associationDescription, cancellationToken);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates self-referencing FK values directly in the target table, working by its full
        /// name rather than through a temp table. It uses the self-references table filled per file
        /// and the table's own mapping table.
        /// </summary>
        private async Task UpdateSelfReferencesAsync(
            string exportIdentifier,
            TableDescription table,
            AssociationDescription association,
            CancellationToken cancellationToken)
        {
            string targetMappingTableName = _importResiliency.GetMappingTableName(table);
            string selfReferencesTableName = _importResiliency.GetSelfReferencesTableName(table);
            var query = await _scriptsHandler.UpdateSelfReferencesSqlAsync(
                exportIdentifier,
                table.FullTableName,
                selfReferencesTableName,
                targetMappingTableName,
                association.FkColumn);
            _logger.Info($"VERBOSE: UpdateSelfReferencesSql{Environment.NewLine}{query.CommandText}");
            await _sqlExecutor.ExecuteNonQueryAsync(query, cancellationToken);
        }

        /// <summary>
        /// Inserts the temp table rows into the target table, passing the primary key name and the
        /// table's mapping table to the generated insert.
        /// </summary>
        private async Task MoveToTargetTableAsync(
            string exportIdentifier,
            TableDescription table,
            string tempTable,
            CancellationToken cancellationToken)
        {
            string targetMappingTableName = _importResiliency.GetMappingTableName(table);

            string[] allColumnsButForeignKeysSelfReferencesAndAutoGenerated = table.Columns
                .Where(x => !table.AssociationsToSelf().Select(x => x.FkColumn).Contains(x.Name))
                .Where(x => !x.IsAutoGenerated)
                .Select(x => x.Name).ToArray();
            var query = await _scriptsHandler.InsertIntoTargetSqlAsync(
                exportIdentifier,
                table.FullTableName,
                allColumnsButForeignKeysSelfReferencesAndAutoGenerated,
                table.PrimaryKey().Name,
                tempTable,
                targetMappingTableName);
            _logger.Info($"VERBOSE: InsertIntoTargetSql{Environment.NewLine}{query.CommandText}");
            await _sqlExecutor.ExecuteNonQueryAsync(query, cancellationToken);
        }

        /// <summary>
        /// Builds and runs the per-file query that takes the self association's PK and FK columns
        /// from the temp table into the table's self-references table. Tables with Guid keys never
        /// call it.
        /// </summary>
        private async Task ProcessSelfReferencesAsync(
            string exportIdentifier,
            TableDescription table,
            AssociationDescription association,
            string tempTable,
            CancellationToken cancellationToken)
        {
            string selfReferencesTableName = _importResiliency.GetSelfReferencesTableName(table);
            var query = await _scriptsHandler.SaveSelfReferencesSqlAsync(
                exportIdentifier,
                selfReferencesTableName,
                table.FullTableName,
                association.PkColumn,
                association.FkColumn,
                tempTable);
            _logger.Info($"VERBOSE: SaveSelfReferencesSql{Environment.NewLine}{query.CommandText}");
            await _sqlExecutor.ExecuteNonQueryAsync(query, cancellationToken);
        }

        /// <summary>
        /// Rewrites one foreign key column of the temp table through the referenced table's mapping
        /// table. A check query runs first and must report no missing mappings, and only then does
        /// the update run.
        /// </summary>
        private async Task UpdateReferencesAsync(
            string exportIdentifier,
            string tempTable,
            AssociationDescription association,
            CancellationToken cancellationToken)
        {
            // Note: if primary key is of type Guid we can skip all of this
            if (association.Reference.PrimaryKey().Type.ClrType == typeof(Guid)) return;

            // Asks for the mapping table keyed by the referenced PK column, whereas
            // MoveToTargetTableAsync and UpdateSelfReferencesAsync ask with no key column.
            string referenceMappingTable = _importResiliency.GetMappingTableName(association.Reference, association.PkColumn);
            var checkSql = await _scriptsHandler.CheckReferencesSqlAsync(
                exportIdentifier,
                association.FkColumn,
                tempTable,
                referenceMappingTable,
                association.Reference.FullTableName);
            _logger.Info($"VERBOSE: CheckReferencesSql{Environment.NewLine}{checkSql.CommandText}");
            // The scalar comes back as int?, and a null compares false with > 0. So a count of 3
            // throws, while 0 or null lets the update go ahead.
            int? mappingsCount = await _sqlExecutor.ExecuteScalarAsync<int>(checkSql, cancellationToken);
            if (mappingsCount > 0)
            {
                throw new InvalidOperationException($"One or more mapping values are missing for {association.Reference.FullTableName}");
            }

            // Reached only when the check returned 0 or null.
            var updateSql = await _scriptsHandler.UpdateReferencesSqlAsync(
                exportIdentifier,
                association.FkColumn,
                tempTable,
                referenceMappingTable,
                association.Reference.FullTableName);
            _logger.Info($"VERBOSE: UpdateReferencesSql{Environment.NewLine}{updateSql.CommandText}");
            await _sqlExecutor.ExecuteNonQueryAsync(updateSql, cancellationToken);
        }

        /// <summary>
        /// Replaces placeholder values in the temp table's (max) columns with the contents of the
        /// external files listed for the table, one update per row per column.
        /// </summary>
        private async Task ProcessExternalColumnsAsync(
            TableDescription table,
            string tempTable,
            List<ExportFile> externalFiles,
            CancellationToken cancellationToken)
        {
            List<ColumnDescription> largeColumns = table.Columns.Where(x => x.Type.MaxLength == -1).ToList();

            foreach (var largeColumn in largeColumns)
            {
                // Built from the key column, this large column, the temp table and
                // ExternalFilePrefix. Its rows pair each primary key with a value that is matched
                // below against an external file key.
                var getValuesSql = await _scriptsHandler.GetLargeColumnsToReplaceSqlAsync(
                    table.PrimaryKey().Name,
                    largeColumn.Name,
                    tempTable,
                    ExporterConstants.ExternalFilePrefix);

                _logger.Info($"VERBOSE: GetLargeColumnsToReplaceSql{Environment.NewLine}{getValuesSql.CommandText}");

                var tempRowKeyAndExternal = await _sqlExecutor.ExecuteReaderAsync(
                    getValuesSql,
                    async (reader, ct) =>
                    {
                        // Maps each primary key to its stored value. Add throws ArgumentException
                        // if the query returns the same key twice.
                        Dictionary<object, string> values = new();

                        string largeColumnName = largeColumn.Name;
                        while (await reader.ReadAsync(ct))
                        {
                            // Read by the primary key's column name, so the query has to return
                            // that column under the same name.
                            object primaryKey = reader[table.PrimaryKey().Name];
                            string valueFileName = reader[largeColumnName].ToString();
                            values.Add(primaryKey, valueFileName);
                        }

                        return values;
                    },
                    System.Data.CommandBehavior.Default,
                    cancellationToken);

                // All placeholders of this column are collected first, and the updates then run
                // one row at a time.
                foreach (var values in tempRowKeyAndExternal)
                {
                    // First throws InvalidOperationException when no external file's key equals
                    // the stored value, which stops the import.
                    ExportFile exportFile = externalFiles.First(x => x.Location.Key == values.Value);

                    var getBlobStreamResult = await _storageReader.GetBlobStreamAsync(
                        exportFile.Location,
                        cancellationToken);

                    // The wrapper around the blob stream is disposed at the end of each row's
                    // iteration, and the StreamReader below reads through the same wrapper.
                    using var checksumStream = new Exporter.Writers.RawDataStream(getBlobStreamResult);
                    using (StreamReader reader = new(checksumStream))
                    {
                        SqlQuery updateSql;
                        // String columns receive the content as text through the StreamReader. Any
                        // other (max) type, such as varbinary, receives the stream itself.
                        if (largeColumn.Type.ClrType == typeof(string))
                        {
                            updateSql = await _scriptsHandler.UpdateLargeColumnSqlAsync(
                                table.PrimaryKey().Name,
                                largeColumn.Name,
                                tempTable,
                                values.Key,
                                reader);
                        }
                        else
                        {
                            updateSql = await _scriptsHandler.UpdateLargeColumnSqlAsync(
                                table.PrimaryKey().Name,
                                largeColumn.Name,
                                tempTable,
                                values.Key,
                                checksumStream);
                        }

                        _logger.Info($"VERBOSE: UpdateLargeColumnSql{Environment.NewLine}{updateSql.CommandText}");
                        await _sqlExecutor.ExecuteNonQueryAsync(updateSql, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a CREATE TABLE holding only column names and types from the table description,
        /// runs it, and returns the temp table's name for the steps that follow.
        /// </summary>
        private async Task<string> PrepareTempTableAsync(string exportIdentifier, TableDescription table, CancellationToken cancellationToken)
        {
            string tempTableName = string.Format(TemporaryTableTemplateName, table.Name, exportIdentifier);
            // Quoted the same way as the bulk copy destination, so both refer to the same table.
            StringBuilder createTempTableSql = new($"CREATE TABLE [{tempTableName.Replace("]", "]]")}]");

            Dictionary<string, string> columnByColumnSql = BuildColumnByColumnSql(table.Columns);
            createTempTableSql.Append("(");
            createTempTableSql.Append(string.Join(",", columnByColumnSql.Values));
            createTempTableSql.Append(")");

            // For example, columns Id int and Name nvarchar(50) give CREATE TABLE
            // [##Users_exp1]([Id] int,[Name] nvarchar(50)).
            SqlQuery query = new(createTempTableSql.ToString());
            _logger.Info($"VERBOSE: Create temporary table{Environment.NewLine}{query.CommandText}");

            await _sqlExecutor.ExecuteNonQueryAsync(query, cancellationToken);
            return tempTableName;
        }

        /// <summary>
        /// Reads the export metadata blob directly from storage; it is used only when the
        /// resiliency layer returns none.
        /// </summary>
        private async Task<ExportMetadata> GetMetadataAsync(string exportIdentifier, CancellationToken cancellationToken)
        {
            var metadataLocation = DefaultValues.Location.GetDefaultDatabaseExportLocation(
                _configuration.ContainerName,
                exportIdentifier);

            // Replaces the default location's key, so export exp1 reads the blob
            // ExportMetadata-exp1 at the location built from ContainerName and the identifier.
            metadataLocation.Key = $"ExportMetadata-{exportIdentifier}";

            var getBlobDataResult = await _storageReader.GetBlobDataAsync<ExportMetadata>(
                metadataLocation,
                cancellationToken);

            return getBlobDataResult.Result;
        }

        /// <summary>
        /// Prepares an import run by restoring the metadata, then storing the initial mappings
        /// before any table is processed. The table set is returned exactly as it was passed in.
        /// </summary>
        private async Task<(ExportMetadata, IOrderedTables)> RestoreOrBeginImportAsync(
            string exportIdentifier,
            IOrderedTables tableDescriptions,
            IEnumerable<ImportMapping> initialMappings,
            CancellationToken cancellationToken)
        {
            // Delegate metadata initialization to the import resiliency layer.
            ExportMetadata metadata = await _importResiliency.InitializeAsync(exportIdentifier, cancellationToken);

            // If the import resiliency layer does not return the import metadata, fetch it directly
            // from our import storage
            metadata ??= await GetMetadataAsync(exportIdentifier, cancellationToken);

            // Save initial mappings using the import resiliency layer.
            await _importResiliency.InsertOrUpdateMappings(exportIdentifier, initialMappings, cancellationToken);

            return (metadata, tableDescriptions);
        }

        /// <summary>
        /// Turns column descriptions into SQL column definitions keyed by column name. A name seen
        /// again is skipped, so the first description of a column wins.
        /// </summary>
        internal static Dictionary<string, string> BuildColumnByColumnSql(IEnumerable<ColumnDescription> columns)
        {
            Dictionary<string, string> columnByColumnSql = new();

            foreach (ColumnDescription column in columns)
            {
                if (!columnByColumnSql.ContainsKey(column.Name))
                {
                    // The column name is bracket-quoted with ] doubled, and DbTypeName is used as
                    // given.
                    string columnSql = $"[{column.Name.Replace("]", "]]")}] {column.Type.DbTypeName}";
                    // nvarchar, varchar and varbinary receive a length and decimal and numeric their precision
                    // and scale; every other type uses just its type name.
                    if (column.Type.DbTypeName == "nvarchar" || column.Type.DbTypeName == "varchar" || column.Type.DbTypeName == "varbinary")
                    {
                        // MaxLength 50 gives nvarchar(50), while -1 or 0 gives nvarchar(max).
                        columnSql += column.Type.MaxLength > 0 ? $"({column.Type.MaxLength})" : "(max)";
                    }
                    else if ((column.Type.DbTypeName == "decimal" || column.Type.DbTypeName == "numeric") && column.Type.Precision.HasValue)
                    {
                        // A missing scale becomes 0, so precision 18 with no scale gives
                        // decimal(18,0). Without a precision, the bare type name stays as it is.
                        columnSql += $"({column.Type.Precision},{column.Type.Scale ?? 0})";
                    }

                    columnByColumnSql.Add(column.Name, columnSql);
                }
            }

            return columnByColumnSql;
        }
    }
}
