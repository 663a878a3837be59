/*
 * Exports database tables to blob storage in resumable batches and returns metadata describing
 * every blob written. ExportDataAsync first restores any progress saved under the export
 * identifier, so tables already fully exported are dropped. It then pages through each remaining
 * table with a stored watermark and uploads each batch as a new blob. Long text or binary values
 * can be split into their own blobs. Each table entry, uploaded file and watermark is persisted
 * through the resiliency store so a rerun with the same identifier continues where it stopped.
 */
using System.Data;
using System.Data.Common;
using UiPath.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;

using UiPath.DatabaseOperations.DataMigration.Storage;
using Microsoft.Extensions.Logging;
using UiPath.Storage.Client;
using UiPath.DatabaseOperations.DataMigration.Streaming;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions;
using Newtonsoft.Json;

namespace UiPath.DatabaseOperations.DataMigration.Exporter;

internal class StorageDatabaseExporter : IDatabaseExporter
{
    /// <summary>
    /// Batch size, inline limits, container name and version all come from these options, which are
    /// read on every call.
    /// </summary>
    private readonly StorageDatabaseExporterOptions _options;
        private readonly IUnitOfWorkProvider _unitOfWorkProvider;
        private readonly IExportResiliency _exportResiliency;
        private readonly System.Text.Encoding _encoding;
        /// <summary>
        /// The writer and executor are created once in the constructor and shared by every export
        /// run on this instance.
        /// </summary>
        private readonly IStorageWriter _storageWriter;
        private readonly ISqlQueryExecutor _sqlExecutor;

        private readonly ILogger _logger;
        public StorageDatabaseExporter(
        StorageDatabaseExporterOptions options,
            IUnitOfWorkProvider unitOfWorkProvider,
            ISqlExecutorFactory sqlExecutorFactory,
            IStorageWriterFactory storageWriterFactory,
            IExportResiliency exportResiliency, ILogger logger)
        {
            _options = options;
            _unitOfWorkProvider = unitOfWorkProvider;
            _exportResiliency = exportResiliency;
            _logger = logger;
            _encoding = DefaultValues.Encoding;
            _sqlExecutor = sqlExecutorFactory.CreateExecutor(options.DatabaseConnectionString, unitOfWorkProvider);
            _storageWriter = storageWriterFactory.CreateWriter(options.StorageType, options.StorageConnectionString);
        }

        /// <summary>
        /// Throws for a blank identifier or null table list before any state is read or written.
        /// </summary>
        public async Task<ExportMetadata> ExportDataAsync(string exportIdentifier,
            IEnumerable<IFilteredTable> tables,
            CancellationToken cancellationToken = default)
        {
            if(string.IsNullOrWhiteSpace(exportIdentifier))
                throw new ArgumentException($"The export identifier should not be null, empty or composed only of white-space characters", nameof(exportIdentifier));
            if(tables == null)
                throw new ArgumentNullException(nameof(tables));
            // On a first run every given table is returned; on a resume, only tables not yet
            // complete are returned, together with the restored metadata.
            var (metadata, tablesToExport) = await RestoreOrBeginExportAsync(exportIdentifier, tables, cancellationToken);
        foreach (var table in tablesToExport)
            {
                // A table with no primary key is skipped with only a warning and gets no metadata
                // entry, so it is absent from the result.
                if (table.TargetTable.PrimaryKey() == null)
                {
                    _logger.LogWarning("Skipping exporting {0} because the table doesn't a primary key defined",
                        table.TargetTable.FullTableName);
                    continue;
                }
                // An existing entry means the table was started in an earlier run, so its count
                // and file list are reused rather than recounted.
                var tableExport = metadata.ExportedData.FirstOrDefault(x => x.GetTableFullName() == table.TargetTable.FullTableName);
                _logger.LogInformation("{0} {1} export", tableExport == null ? "Starting" : "Resuming",
                    table.TargetTable.FullTableName);
                if (tableExport == null)
                {
                    // The row count and the new table entry are persisted inside their own unit of
                    // work before any batch is read, so a resume finds the original count.
                    using (var tableTransaction = _unitOfWorkProvider.Create(TransactionOption.RequiresNew))
                    {
                        tableExport = new ExportTableMetadata
                        {
                            TableName = table.TargetTable.Name,
                            Schema = table.TargetTable.Schema,
                            EntitiesCount = await GetEntitiesCountAsync(table, cancellationToken)
                        };
                        await _exportResiliency.InsertNewExportTableAsync(exportIdentifier, tableExport, cancellationToken);
                        await tableTransaction.CompleteAsync(cancellationToken);
                    }
                    metadata.ExportedData.Add(tableExport);
                }

                // A count of zero skips paging entirely; IsComplete also treats such a table as
                // done on later runs, because zero batches match zero files.
                if (tableExport.EntitiesCount == 0)
                {
                    _logger.LogInformation("No entities found. Moving to the next table");
                    continue;
                }

                IEnumerable<Dictionary<string, object>> records;
                // Each pass reads one batch and uploads it as a blob named by a fresh GUID. The
                // file record is saved before the unit of work completes. The loop ends through
                // the break once a read returns no rows.
                do
                {
                    using var innerTransaction = _unitOfWorkProvider.Create(TransactionOption.Suppress);
                    records = await ReadNextBatchAsync(exportIdentifier, table, tableExport, cancellationToken);

                    if (!records.Any())
                    {
                        _logger.LogInformation("No more entities found. Moving to the next table");
                        break;
                    }

                    _logger.LogInformation("Upload batch in storage");

                    var blobName = Guid.NewGuid().ToString("D");
                    var location = GenerateBlobLocation(exportIdentifier, blobName);
                    // The checksum returned by the writer is kept with the file entry so the blob
                    // can be checked later.
                    var checksum = await _storageWriter.WriteToStorageAsync(records, location, cancellationToken);
                    var exportFile = new ExportFile
                    {
                        Checksum = checksum,
                        Location = location,
                        Identifier = blobName
                    };
                    tableExport.ExportFiles.Add(exportFile);
                    await _exportResiliency.InsertNewExportFileAsync(exportIdentifier, exportFile, tableExport, cancellationToken);
                    await innerTransaction.CompleteAsync(cancellationToken);
                }
                while (records.Any());
            }

            // The metadata blob is written only when the export holds data, and it goes under the
            // same export location as the batch blobs.
            if (!metadata.IsEmpty()) // export is not empty
            {
                await _storageWriter.WriteToStorageAsync(
                    metadata,
                    GenerateBlobLocation(
                        exportIdentifier,
                        metadata.GenerateExportFilename()),
                    cancellationToken);
            }
            _logger.LogInformation("Finished [{0}] export", exportIdentifier);
            return metadata;
        }

        private async Task<(ExportMetadata resumedExport, IEnumerable<IFilteredTable> remainingTables)> RestoreOrBeginExportAsync(string exportIdentifier,
            IEnumerable<IFilteredTable> tables, CancellationToken cancellationToken)
        {
            // A null result means no earlier export exists under this identifier.
            var resumedMetadata = await _exportResiliency.InitializeAsync(exportIdentifier, cancellationToken);
            _logger.LogInformation("{0} [{1}] export",
                resumedMetadata == null ? "Starting" : "Resuming",
                exportIdentifier);

            if (resumedMetadata == null)
            {
                var metadata = new ExportMetadata(exportIdentifier, _options.Version);
                // A new export is registered together with its default storage location,
                // serialized by GetExportProperties.
                await _exportResiliency.InsertNewExportAsync(metadata, GetExportProperties(exportIdentifier), cancellationToken);
                return (metadata, tables);
            }

            // if some tables have been exported completely, simply skip them
            var remainingTables = new List<IFilteredTable>();
            foreach (var table in tables)
            {
                // Tables are matched by schema and name; one with no saved entry, or one whose
                // file count is short of its batch count, is exported again.
                var exportedTable = resumedMetadata.ExportedData.FirstOrDefault(x =>
                    x.Schema == table.TargetTable.Schema && x.TableName == table.TargetTable.Name);
                if (exportedTable == null || !IsComplete(exportedTable))
                    remainingTables.Add(table);
            }

            return (resumedMetadata, remainingTables);
        }

        /// <summary>
        /// Paging is keyed on a watermark: without a stored one, the table's starting watermark is
        /// used. After rows are read, the watermark derived from the last row is saved, so the next
        /// call continues after it.
        /// </summary>
        private async Task<List<Dictionary<string, object>>> ReadNextBatchAsync(string exportIdentifier, IFilteredTable table, ExportTableMetadata tableMetadata, CancellationToken cancellationToken)
        {
            var watermark = await _exportResiliency.GetTableWatermarkAsync(exportIdentifier, table.TargetTable.FullTableName, cancellationToken);
            var startAfter = watermark ?? TableWatermark.ForTable(table.TargetTable);
            _logger.LogInformation("Selecting next {0} rows", _options.BatchSize);
            var query = table.GenerateBatchSelectQuery(startAfter, _options.BatchSize);
            _logger.LogDebug(query.CommandText);
            // SequentialAccess means columns must be read in ascending order and each only once,
            // which the index loop below keeps; large values are taken as streams instead of being
            // buffered.
            var nextEntries = await _sqlExecutor.ExecuteReaderAsync(query, async (reader, ct) =>
            {
                var dictList = new List<Dictionary<string, object>>();
                var columnsSchema = reader.GetColumnSchema().ToArray();

                while (await reader.ReadAsync(ct))
                {
                    var properties = new Dictionary<string, object>();

                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // A database null is stored as a null entry under the column name, so
                        // every record keeps all columns.
                        if (await reader.IsDBNullAsync(i, ct))
                        {
                            properties.Add(columnsSchema[i].ColumnName, null);
                        }
                        else if (!ColumnNeedsOutOfBoundExport(columnsSchema[i]))
                        {
                            var columnValue = reader[i];
                            // Binary values read inline are Base64 encoded so the record holds a
                            // string.
                            if (columnsSchema[i].DataType == typeof(byte[]))
                                columnValue = Convert.ToBase64String((byte[])columnValue);
                            properties.Add(columnsSchema[i].ColumnName, columnValue);
                        }
                        else
                        {
                            // Text columns are wrapped as a text stream and binary ones as a
                            // Base64-encoding stream, so both produce text bytes for the inline
                            // check.
                            BaseChecksummedStream bigValueStream = columnsSchema[i].DataType == typeof(string)
                                ? new TextDataStream(reader.GetTextReader(i))
                                : new Base64Stream(reader.GetStream(i), BinaryOperation.Encode);
                            try
                            {
                                var inlineResult =
                                    await ExportFromStreamAsync(exportIdentifier, bigValueStream, ct);
                                if (inlineResult.IsInline)
                                    properties.Add(columnsSchema[i].ColumnName, inlineResult.InlineData);
                                else
                                {
                                    _logger.LogInformation(
                                        "Column {0} exceeds InlineValueMaxByteSize and was exported as an external file",
                                        columnsSchema[i].ColumnName);
                                    // An oversized value is recorded in the table's external
                                    // files, not its batch files, so it does not count toward
                                    // IsComplete. The record holds the blob identifier in place of
                                    // the value.
                                    tableMetadata.ExternalFiles.Add(inlineResult.ExportFile);
                                    await _exportResiliency.InsertNewExportFileAsync(exportIdentifier,
                                        inlineResult.ExportFile, tableMetadata, cancellationToken);
                                    properties.Add(columnsSchema[i].ColumnName, inlineResult.ExportFile.Identifier);
                                }
                            }
                            finally
                            {
                                bigValueStream?.Dispose();
                            }
                        }
                    }

                    dictList.Add(properties);
                }

                return dictList;
            }, CommandBehavior.SequentialAccess, cancellationToken);
            // The watermark moves only when rows were read; an empty batch leaves it where it was.
            if (nextEntries != null && nextEntries.Any())
            {
                var nextMark = startAfter.GenerateNextWatermark(nextEntries.Last());
                await _exportResiliency.SetTableWatermarkAsync(exportIdentifier, table.TargetTable.FullTableName, nextMark, cancellationToken);
            }

            return nextEntries;
        }

        /// <summary>
        /// Only max-sized string or binary columns qualify, those whose ColumnSize equals
        /// int.MaxValue, and only when inline export is not enforced. With the default of true,
        /// every value stays inline.
        /// </summary>
        private bool ColumnNeedsOutOfBoundExport(DbColumn columnMetadata)
        {
            if (!_options.EnforceInlineColumnExport && columnMetadata.ColumnSize == int.MaxValue)
                return columnMetadata.DataType == typeof(string) || columnMetadata.DataType == typeof(byte[]);
            return false;
        }

        private async Task<InlineResult> ExportFromStreamAsync(string exportIdentifier, BaseChecksummedStream stream,
            CancellationToken ct)
        {
            // One byte more than the limit is requested to tell whether the value fits. For
            // example, with a limit of 1000, a 600-byte value reads 600 bytes, fewer than 1001,
            // and is inlined. A 5000-byte value fills all 1001 bytes and goes to an external blob.
            var requestBytesCount = _options.InlineValueMaxByteSize + 1;
            var evalBytes = await ReadFromStreamAsync(stream, requestBytesCount, ct);
            if (evalBytes.Length < requestBytesCount)
                return InlineResult.Inline(_encoding.GetString(evalBytes, 0, evalBytes.Length));
            // The probe has already consumed these bytes from the stream, so they are passed to
            // Reset before the stream is written to storage.
            stream.Reset(evalBytes);

            // The marker prefix distinguishes value blobs from batch blobs, which are named by a
            // plain GUID.
            var blobName = "##EXTERNAL##" + Guid.NewGuid().ToString("D");
            var location = GenerateBlobLocation(exportIdentifier, blobName);
            var checksum = await _storageWriter.WriteToStorageAsync(stream, location, ct);
            return InlineResult.External(new ExportFile
            {
                Checksum = checksum,
                Location = location,
                Identifier = blobName
            });
        }

        /// <summary>
        /// Reads until count bytes arrive or the stream ends, advancing the offset after each short
        /// read. The result is trimmed to the bytes actually read, so its length shows whether the
        /// stream ended early.
        /// </summary>
        private static async Task<byte[]> ReadFromStreamAsync(Stream input, int count, CancellationToken token)
        {
            var total = 0;
            var offset = 0;
            var buffer = new byte[count];
            var requestBytesCount = count;
            do
            {
                token.ThrowIfCancellationRequested();
                var received = await input.ReadAsync(buffer, offset, requestBytesCount, token);
                if (received == 0) break;
                if (received < requestBytesCount)
                {
                    requestBytesCount -= received;
                    offset += received;
                }

                total += received;
            } while (total < count);

            return total < count ? buffer.AsSpan(0, total).ToArray() : buffer;
        }

        private async Task<int> GetEntitiesCountAsync(IFilteredTable table,
            CancellationToken cancellationToken = default)
        {
            var query = table.GenerateCountQuery();
            // A null scalar result becomes zero, which later makes the table count as having no
            // entities.
            return (await _sqlExecutor.ExecuteScalarAsync<int>(query, cancellationToken)).GetValueOrDefault();
        }

        private StorageLocation GenerateBlobLocation(string exportIdentifier, string blobName)
        {
            // All blobs for one export share the default location built from the container and
            // identifier; only the key changes per blob.
            var result = DefaultValues.Location.GetDefaultDatabaseExportLocation(_options.ContainerName,
                exportIdentifier);
            result.Key = blobName;
            return result;
        }

        private Dictionary<string, string> GetExportProperties(string exportIdentifier) =>
            new()
            {
                {
                    "DefaultLocation",
                    JsonConvert.SerializeObject(DefaultValues.Location.GetDefaultDatabaseExportLocation(
                        _options.ContainerName, exportIdentifier))
                }
            };

        private bool IsComplete(ExportTableMetadata tableMetadata)
        {
            // The expected number of batch files is the count divided by the batch size, rounded
            // up. For example, 25 rows with a batch size of 10 gives 2 with remainder 5, so 3
            // files are needed. A batch size of zero makes DivRem throw.
            var maxBatchesCount = Math.DivRem(tableMetadata.EntitiesCount, _options.BatchSize, out var extraRemainder);
            if (extraRemainder > 0) 
                maxBatchesCount++;
            return tableMetadata.ExportFiles.Count == maxBatchesCount;
        }
}
