using System.Data;
using System.Data.SqlClient;
using System.Text;
using Microsoft.Extensions.Logging;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions;
using UiPath.DatabaseOperations.DataMigration.DatabaseScripts;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;
using UiPath.DatabaseOperations.DataMigration.Storage;
using UiPath.DatabaseOperations.DataMigration.Streaming;

namespace UiPath.DatabaseOperations.DataMigration.Importer;

/// <summary>
/// Replays an export into the database table by table and file by file, committing each file in its
/// own transaction so finished files are skipped on a rerun.
/// </summary>
internal class StorageDatabaseImporter : IDatabaseImporter
{
    /// <summary>
    /// Global temporary table name built from table name and export identifier, so concurrent
    /// imports of different exports do not collide.
    /// </summary>
    private const string TemporaryTableTemplateName = "##{0}_{1}";

    private readonly StorageDatabaseImporterConfiguration _configuration;
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;
    private readonly IImportResiliency _importResiliency;
    private readonly ILogger _logger;
    private readonly IStorageReader _storageReader;
    private readonly ISqlQueryExecutor _sqlExecutor;
    private readonly ImporterScriptsHandler _scriptsHandler;

    public StorageDatabaseImporter(
        StorageDatabaseImporterConfiguration configuration,
        IUnitOfWorkProvider unitOfWorkProvider,
        IImportResiliency importResiliency,
        ISqlExecutorFactory sqlExecutorFactory,
        IStorageReaderFactory storageReaderFactory,
        ILogger logger)
    {
        _configuration = configuration;
        _unitOfWorkProvider = unitOfWorkProvider;
        _importResiliency = importResiliency;
        _logger = logger;
        _sqlExecutor = sqlExecutorFactory.CreateExecutor(configuration.DatabaseConnectionString, unitOfWorkProvider);
        _storageReader = storageReaderFactory.CreateReader(configuration.StorageType, configuration.StorageConnectionString);
        _scriptsHandler = new ImporterScriptsHandler();
    }

    /// <summary>
    /// Tables are processed in the order given, so referenced tables must come before the tables
    /// that point at them or reference checks fail.
    /// </summary>
    public async Task<ImportMetadata> ImportDataAsync(
        string exportIdentifier,
        IOrderedTables targetTables,
        IEnumerable<ImportMapping> initialMappings,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(exportIdentifier))
        {
            throw new ArgumentException("The export identifier should not be null, empty or composed only of white-space characters", nameof(exportIdentifier));
        }

        // The export metadata lists every table's data files and checksums; without it nothing can
        // be imported.
        var exportMetadata = await GetMetadataAsync(exportIdentifier, cancellationToken);
        if (exportMetadata is null)
        {
            throw new InvalidOperationException("Couldn't find the export file");
        }

        _logger.LogInformation("Starting [{exportIdentifier}] import", exportIdentifier);

        var (importMetadata, imports) = await RestoreOrBeginImportAsync(
            exportIdentifier,
            targetTables,
            initialMappings,
            cancellationToken);

        // Progress restored from a previous run decides which files are skipped below.
        foreach (var table in imports)
        {
            // if the table doesn't have a primary key, then skip it entirely
            if (table.PrimaryKey() is null)
            {
                // Tables without a primary key cannot be mapped or addressed row by row, so they
                // are skipped entirely.
                _logger.LogWarning("{0} doesn't have a primary key defined. Skipping table import", table.FullTableName);
                continue;
            }

            // this means that during export nothing went wrong but there is nothing to export either
            var tableExport = exportMetadata.GetExportForTable(table);
            if (tableExport is null)
            {
                continue;
            }

            // get the known information about this table
            var tableImport = importMetadata.GetImportForTable(table);
            // First time this table is seen in this import, so start tracking its imported files.
            if (tableImport is null)
            {
                tableImport = new ImportTableMetadata { Schema = table.Schema, TableName = table.Name, };
                importMetadata.ImportedData.Add(tableImport);
            }

            _logger.LogInformation("Importing data for " + table.FullTableName);
            if (tableExport.EntitiesCount == 0)
            {
                _logger.LogInformation("Nothing to import. Moving to next table");
                continue;
            }

            // the import of data is done file by file
            foreach(var exportFile in tableExport.ExportFiles)
            {
                // Files already recorded as imported are skipped, which makes a rerun resume
                // instead of inserting duplicates.
                if (tableImport.ImportedFiles.Any(x => x.Identifier == exportFile.Identifier))
                {
                    // we've already processed this file, skipping
                    continue;
                }

                // the import process is transactional and everything should succeed for a successful import
                using var uow = _unitOfWorkProvider.Create(TransactionOption.RequiresNew);

                // ensure connection is open
                var connection = await uow.GetDbConnectionDataAsync(_configuration.DatabaseConnectionString, cancellationToken);
                if (!connection.OpenedConnection)
                {
                    await connection.OpenAsync(cancellationToken);
                }

                // Let's create a global temporary table to batch import our data and apply our cleanup/mappings/replacements processes
                _logger.LogInformation("Preparing temporary table");
                // The temp table is created inside the transaction, so a rollback also discards
                // it.
                var tempTable = await PrepareTempTableAsync(exportIdentifier, table, cancellationToken);

                // we need to retrieve the source data
                var dataBatch = await _storageReader.GetBlobDataAsync<IList<Dictionary<string, object>>>(exportFile.Location, cancellationToken);
                // A mismatch means the blob changed since export; the file is rejected before any
                // data is written.
                if (dataBatch.Checksum != exportFile.Checksum)
                {
                    throw new InvalidOperationException("Invalid data. Checksum is different from the export data");
                }

                // move data to our temporary table. Our source data doesn't have a primary key defined and
                // we need it when we update other references. We use temporary tables for 3 reasons:
                // 1. to have a primary key and to be able to properly retrieve the PK on insert and map it
                // 2. to edit our data and apply our transformations on the batch
                // 3. to be able to collect metrics and perform validations
                _logger.LogInformation("Moving data batch from storage to temporary table");
                // KeepIdentity preserves the exported key values in the temp table so they can be
                // mapped to newly generated keys.
                using var bulkCopy = new SqlBulkCopy((SqlConnection)connection.Connection, SqlBulkCopyOptions.KeepIdentity, (SqlTransaction)connection.Transaction);
                bulkCopy.EnableStreaming = true;
                bulkCopy.DestinationTableName = "[" + tempTable + "]";
                using var dataReader = new BatchDataReader(table, dataBatch.Result);
                await bulkCopy.WriteToServerAsync(dataReader, cancellationToken);

                // if the table has external columns, then replace our value stored in the temporary table
                // with the content of the large field read from the streaming files
                if (tableExport.ExternalFiles.Any() && table.Columns.Any(x => x.Type.MaxLength == -1))
                {
                    var externalFiles = await ProcessExternalColumnsAsync(
                        table,
                        tempTable,
                        tableExport.ExternalFiles,
                        cancellationToken);

                    // External files are recorded in progress only in memory here; they are
                    // written before the commit below.
                    tableImport.ImportedFiles.AddRange(externalFiles);
                }

                // process foreign keys
                foreach (var association in table.AssociationsToOthers())
                {
                    // at this point this means that whatever table insert id this table referenced has been
                    // imported and it has an ID mapping. We need to apply that match to any reference found
                    // and ensure that we can move the data to the target table
                    await UpdateReferencesAsync(exportIdentifier, tempTable, association, cancellationToken);
                }

                // if the primary key is an identity column, then we need to process self-relationships for the given table
                if (table.PrimaryKey().IsAutoGenerated)
                {
                    foreach (var association in table.AssociationsToSelf())
                    {
                        // get all these self references and store them
                        await ProcessSelfReferencesAsync(
                            exportIdentifier,
                            table,
                            association,
                            tempTable,
                            cancellationToken);
                    }
                }

                // move to target table
                // at this point everything should be in order and we don't need to take
                // into consideration self references because they've been stored to a separate
                // table and will be updated separately
                await MoveToTargetTableAsync(
                    exportIdentifier,
                    table,
                    tempTable,
                    cancellationToken);

                // Progress is recorded only after the commit, so an uncommitted file is retried on
                // the next run.
                await uow.CompleteAsync(cancellationToken);

                // mark progress
                tableImport.ImportedFiles.Add(new OperationFile
                {
                    Identifier = exportFile.Identifier,
                    Checksum = dataBatch.Checksum,
                });
                // Example: three files of 1000 rows each leave EntitiesCount at 3000.
                tableImport.EntitiesCount += dataBatch.Result.Count;
            }

            // if the primary key is identity column, then update self relationships at the end
            // for a given table
            if (table.PrimaryKey().IsAutoGenerated)
            {
                foreach (var association in table.AssociationsToSelf())
                {
                    await UpdateSelfReferencesAsync(
                        exportIdentifier,
                        table,
                        association,
                        cancellationToken);
                }
            }
        }

        _logger.LogInformation("Finished [{0}] import", exportIdentifier);

        return importMetadata;
    }

    /// <summary>
    /// Rewrites stored self references using the mapping from exported keys to generated keys.
    /// </summary>
    private async Task UpdateSelfReferencesAsync(
        string exportIdentifier,
        TableDescription table,
        AssociationDescription association,
        CancellationToken cancellationToken)
    {
        // self references are updated after everything has been imported
        _logger.LogInformation("Updating self references for [" + association.FkColumn + "]");

        var mappingTableName = _importResiliency.GetMappingTableName(table, null);
        var selfReferencesTableName = _importResiliency.GetSelfReferencesTableName(table);
        var queryGenerator = await _scriptsHandler.UpdateSelfReferencesSqlAsync(
            exportIdentifier,
            table.FullTableName,
            selfReferencesTableName,
            mappingTableName,
            association.FkColumn);

        _logger.LogDebug(queryGenerator.CommandText);
        await _sqlExecutor.ExecuteNonQueryAsync(queryGenerator, cancellationToken);
    }

    /// <summary>
    /// Inserts the temp table rows into the real table, recording key mappings when the key is
    /// generated.
    /// </summary>
    private async Task MoveToTargetTableAsync(
        string exportIdentifier,
        TableDescription table,
        string tempTable,
        CancellationToken cancellationToken)
    {
        _logger.LogInformation("Moving batch to target table");

        // self-referencing columns are filled in later and auto generated columns are left to the database
        var columns = table.Columns
            .Where(x => !table.AssociationsToSelf().Select(a => a.FkColumn).Contains(x.Name))
            .Where(x => !x.IsAutoGenerated)
            .Select(x => x.Name)
            .ToArray();

        SqlQuery queryGenerator;
        // Generated keys need a mapping table so later tables and self references can be
        // translated.
        if (table.PrimaryKey().IsAutoGenerated)
        {
            queryGenerator = await _scriptsHandler.InsertIntoTargetWithMappingsSqlAsync(
            exportIdentifier,
            table.FullTableName,
            columns,
            table.PrimaryKey().Name,
            tempTable,
            _importResiliency.GetMappingTableName(table, null)
        );
        }
        else
        {
            queryGenerator = await _scriptsHandler.InsertIntoTargetSqlAsync(
                    exportIdentifier,
                    table.FullTableName,
                    columns,
                    tempTable);
        }

        _logger.LogDebug(queryGenerator.CommandText);
        await _sqlExecutor.ExecuteNonQueryAsync(queryGenerator, cancellationToken);
    }

    /// <summary>
    /// Copies self reference values aside so they can be remapped after every row of the table is
    /// inserted.
    /// </summary>
    private async Task ProcessSelfReferencesAsync(
        string exportIdentifier,
        TableDescription table,
        AssociationDescription association,
        string tempTable,
        CancellationToken cancellationToken)
    {
        _logger.LogInformation("Saving self-references for processing");

        // self references are updated at the end, when all records have been inserted
        // otherwise we can't create a consistent mapping between internal ids because
        // one row may reference another row who hasn't been imported yet
        var selfReferencesTableName = _importResiliency.GetSelfReferencesTableName(table);
        var step1Query = await _scriptsHandler.SaveSelfReferencesSqlAsync(
            exportIdentifier,
            selfReferencesTableName,
            table.FullTableName,
            association.PkColumn,
            association.FkColumn,
            tempTable);

        _logger.LogDebug(step1Query.CommandText);
        await _sqlExecutor.ExecuteNonQueryAsync(step1Query, cancellationToken);
    }

    /// <summary>
    /// Translates foreign keys in the temp table from exported key values to the keys generated on
    /// insert.
    /// </summary>
    private async Task UpdateReferencesAsync(
        string exportIdentifier,
        string tempTable,
        AssociationDescription association,
        CancellationToken cancellationToken)
    {
        _logger.LogInformation("Updating references to " + association.Reference.FullTableName);
        // Non-generated keys keep their exported values, so no translation is needed.
        if (!association.Reference.PrimaryKey().IsAutoGenerated)
        {
            // the mapping operation for non-identity columns is a no-op (values map to themselves)
            return;
        }

        // generate the mapping table name
        var mappingTableName = _importResiliency.GetMappingTableName(association.Reference, association.PkColumn);

        // every referenced value must have a mapping, otherwise the references would point to wrong records
        var queryGenerator = await _scriptsHandler.CheckReferencesSqlAsync(
                exportIdentifier,
                association.FkColumn,
                tempTable,
                mappingTableName,
                association.Reference.FullTableName);

        _logger.LogDebug(queryGenerator.CommandText);
        var missingRecordsCount = await _sqlExecutor.ExecuteScalarAsync<int>(queryGenerator, cancellationToken);
        // Any unmapped reference aborts the file's transaction instead of inserting rows that
        // point to the wrong records.
        if (missingRecordsCount > 0)
        {
            throw new InvalidOperationException("One or more mapping values are missing for " + association.Reference.FullTableName);
        }

        queryGenerator = await _scriptsHandler.UpdateReferencesSqlAsync(
                exportIdentifier,
                association.FkColumn,
                tempTable,
                mappingTableName,
                association.Reference.FullTableName);

        _logger.LogDebug(queryGenerator.CommandText);
        await _sqlExecutor.ExecuteNonQueryAsync(queryGenerator, cancellationToken);
    }

    /// <summary>
    /// Streams each large field's external file into the matching temp table row and returns the
    /// files read, with checksums.
    /// </summary>
    private async Task<IEnumerable<OperationFile>> ProcessExternalColumnsAsync(
        TableDescription table,
        string tempTable,
        List<ExportFile> exportFiles,
        CancellationToken cancellationToken)
    {
        _logger.LogInformation("Replacing large columns from external files");
        var externalImportFiles = new List<OperationFile>();
        var largeColumns = table.Columns
            .Where(x => x.Type.MaxLength == -1)
            .ToList();

        foreach (var largeColumn in largeColumns)
        {
            // find the rows of the temporary table whose large column holds an external file identifier
            var queryGenerator = await _scriptsHandler.GetLargeColumnsToReplaceSqlAsync(
                table.PrimaryKeys().Select(x => x.Name).ToArray(),
                largeColumn.Name,
                tempTable,
                "##EXTERNAL##");

            _logger.LogDebug(queryGenerator.CommandText);
            var toBeUpdated = await _sqlExecutor.ExecuteReaderAsync(
                queryGenerator,
                async (reader, ct) =>
                {
                    var values = new Dictionary<TableWatermark, string>();
                    var largeColumnName = largeColumn.Name;

                    while (await reader.ReadAsync(ct))
                    {
                        var primaryKeys = table.PrimaryKeys().Select(x => x.Name)
                            .Select(name => new ColumnWatermark { ColumnName = name, Value = reader[name] })
                            .ToList();

                        var ordinal = reader.GetOrdinal(largeColumnName);
                        // Binary columns hold the placeholder as encoded bytes, so they are
                        // decoded before matching file identifiers.
                        var external = reader.GetFieldType(ordinal) == typeof(byte[])
                            ? DefaultValues.Encoding.GetString(reader.GetFieldValue<byte[]>(ordinal)!)
                            : reader.GetFieldValue<string>(ordinal)!;
                        // Add throws if two rows share the same primary key values.
                        values.Add(
                            new TableWatermark(primaryKeys),
                            external);
                    }

                    return values;
                },
                CommandBehavior.Default,
                cancellationToken);

            foreach (var values in toBeUpdated)
            {
                // First throws if a placeholder names a file absent from the export's external
                // file list.
                var externalLargeField = exportFiles.First(x => x.Identifier == values.Value);
                var stream = await _storageReader.GetBlobStreamAsync(externalLargeField.Location, cancellationToken);
                var updateParameters = new SequentialSqlUpdateParameters()
                {
                    TableName = tempTable,
                    ColumnName = largeColumn.Name,
                    TargetWatermark = values.Key,
                    ColumnDbType = largeColumn.Type.DbType
                };

                // the row is identified by its watermark, so the content of the
                // large column can be written sequentially from the stream
                var writer = new SequentialSqlUpdate(_sqlExecutor);
                // Writes 81920 bytes at a time; the returned checksum is stored with the file's
                // progress.
                var checksum = await writer.UpdateFromStreamAsync(updateParameters, stream, 81920, cancellationToken);
                externalImportFiles.Add(new OperationFile
                {
                    Identifier = values.Value,
                    Checksum = checksum,
                });
            }
        }

        return externalImportFiles;
    }

    private async Task<string> PrepareTempTableAsync(
        string exportIdentifier,
        TableDescription table,
        CancellationToken cancellationToken)
    {
        // temporary tables are global (name prefixed with ##) and are used to do batch data insert, and
        // data validation regardless of the number of users
        var tempTableName = string.Format(TemporaryTableTemplateName, table.Name, exportIdentifier);

        var tableScriptBuilder = new StringBuilder("CREATE TABLE [" + tempTableName + "]");
        // Duplicate column names keep only the first definition so CREATE TABLE does not fail.
        var distinctColumns = GetDistinctColumnDefinitions(table.Columns);
        tableScriptBuilder.Append('(');
        tableScriptBuilder.Append(string.Join(",", distinctColumns.Values));
        tableScriptBuilder.Append(')');

        var queryGenerator = new SqlQuery(tableScriptBuilder.ToString());
        _logger.LogDebug(queryGenerator.CommandText);
        await _sqlExecutor.ExecuteNonQueryAsync(queryGenerator, cancellationToken);
        return tempTableName;
    }

    /// <summary>
    /// Maps each column name to its definition, keeping the first occurrence when names repeat.
    /// </summary>
    internal static Dictionary<string, string> GetDistinctColumnDefinitions(IEnumerable<ColumnDescription> columns)
    {
        var distinctColumns = new Dictionary<string, string>();
        foreach(var column in columns)
        {
            if (distinctColumns.ContainsKey(column.Name))
            {
                continue;
            }

            string columnDefinition = column.GenerateColumnDefinition();
            distinctColumns.Add(column.Name, columnDefinition);
        }

        return distinctColumns;
    }

    private async Task<ExportMetadata> GetMetadataAsync(
        string exportIdentifier,
        CancellationToken cancellationToken)
    {
        var location = DefaultValues.Location.GetDefaultDatabaseExportLocation(_configuration.ContainerName, exportIdentifier);
        // The metadata blob key is ExportMetadata- followed by the export identifier.
        location.Key = $"ExportMetadata-{exportIdentifier}";
        var metadata = await _storageReader.GetBlobDataAsync<ExportMetadata>(location, cancellationToken);
        return metadata.Result;
    }

    private async Task<(ImportMetadata? metadata, IOrderedTables tables)> RestoreOrBeginImportAsync(
        string exportIdentifier,
        IOrderedTables tableDescriptions,
        IEnumerable<ImportMapping> initialMappings,
        CancellationToken cancellationToken)
    {
        var metadata = await _importResiliency.InitializeAsync(exportIdentifier, cancellationToken);
        // No stored progress means a fresh import with empty metadata.
        metadata ??= new ImportMetadata(exportIdentifier, string.Empty);

        // set initial mappings values
        await _importResiliency.InsertOrUpdateMappings(exportIdentifier, initialMappings, cancellationToken);
        return (metadata, tableDescriptions);
    }
}
