/*
 * Exports a set of filtered database tables to blob storage in resumable batches, and returns an
 * ExportMetadata that lists every file written. ExportDataAsync first asks the resiliency store
 * whether the export identifier already exists. If it does, only unfinished or newly added tables
 * are processed again. For each table, rows are read in batches keyed by a primary-key watermark,
 * and each batch is written as its own blob. Large string or binary values that exceed the inline
 * limit are split out into separate external blobs. Every file is recorded in the resiliency
 * store, and the complete metadata is written last.
 */
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Text;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;
using UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;
using UiPath.Storage.Client;
using Newtonsoft.Json;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter
{
    /// <summary>
    /// Tables are matched against metadata by Schema and TableName using ordinal string equality,
    /// both when restoring and in the main loop.
    /// </summary>
    internal class StorageDatabaseExporter : IDatabaseExporter
    {
        private readonly DatabaseExporterOptions _options;
        private readonly IUnitOfWorkProvider _unitOfWorkProvider;
        private readonly IExportResiliency _exportResiliency;
        private readonly Encoding _encoding;
        private readonly IStorageWriter _storageWriter;
        private readonly ISqlQueryExecutor _sqlExecutor;

        public StorageDatabaseExporter(DatabaseExporterOptions options,
            IUnitOfWorkProvider unitOfWorkProvider, 
            ISqlExecutorFactory sqlExecutorFactory,
            IStorageWriterFactory storageWriterFactory,
            IExportResiliency exportResiliency,
            string hashAlgorithmName,
            Encoding encoding)
        {
            _options = options;
            _unitOfWorkProvider = unitOfWorkProvider;
            _exportResiliency = exportResiliency;
            _encoding = encoding;

            // Both collaborators are built once from the options, so every call on this instance
            // uses the same database and storage connections.
            _sqlExecutor = sqlExecutorFactory.CreateExecutor(options.DatabaseConnectionString, unitOfWorkProvider);
            _storageWriter = storageWriterFactory.CreateWriter(options.StorageType, options.StorageConnectionString, hashAlgorithmName, encoding);
        }

        /// <summary>
        /// Throws before touching any store if the identifier is blank or tables is null. Calling
        /// again with the same identifier resumes from the persisted metadata and watermarks
        /// instead of starting over.
        /// </summary>
        public async Task<ExportMetadata> ExportDataAsync(string exportIdentifier, IEnumerable<IFilteredTable> tables, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(exportIdentifier))
            {
                throw new ArgumentException(
                    "The export identifier should not be null, empty or composed only of white-space characters",
                    nameof(exportIdentifier));
            }

            if (tables == null)
            {
                throw new ArgumentNullException(nameof(tables));
            }

            (var metadata, tables) = await RestoreOrBeginExportAsync(exportIdentifier, tables, cancellationToken);

            // After the restore step, tables holds only tables that are not yet finished, so a
            // resumed export does not revisit completed ones.
            foreach (var table in tables)
            {
                var tableExport = metadata.ExportedData
                    .FirstOrDefault(x => x.Schema == table.TargetTable.Schema && x.TableName == table.TargetTable.Name);

                // A table seen for the first time is counted once and persisted before any batch,
                // so a restart finds its metadata and does not count it again.
                if (tableExport == null)
                {
                    tableExport = new TableMetadata()
                    {
                        TableName = table.TargetTable.Name,
                        Schema = table.TargetTable.Schema,
                        EntitiesCount = await GetEntitiesCountAsync(table, cancellationToken)
                    };

                    await _exportResiliency.InsertNewExportTableAsync(exportIdentifier, tableExport, cancellationToken);
                    metadata.ExportedData.Add(tableExport);
                }

                // A zero count, including a null count turned into zero by GetEntitiesCountAsync,
                // writes no files for the table. Its metadata entry is kept.
                if (tableExport.EntitiesCount == 0)
                {
                    continue;
                }

                IEnumerable<Dictionary<string, object>> records;
                // The loop ends only when a read returns no rows. The unit of work for that final
                // empty read is disposed without CompleteAsync. Each earlier unit is completed
                // only after its file is stored and recorded.
                do
                {
                    // prepare the unit of work if needed to pass a transaction down to the sql executor
                    using IUnitOfWork uow = _unitOfWorkProvider.Create(TransactionOption.None);
                    // retrieve the batch to export alongside any inline columns (and transform any external values into external blobs)
                    records = await ReadNextBatchAsync(exportIdentifier, table, tableExport, cancellationToken);
                    if (!records.Any())
                    {
                        break;
                    }

                    // write the new batch as an independent file and add it to the table metadata once flushed to blob storage
                    var location = GenerateBlobLocation(exportIdentifier, Guid.NewGuid().ToString("D"));
                    var checksum = await _storageWriter.WriteToStorageAsync(records, location, cancellationToken);
                    var newFile = new ExportFile()
                    {
                        Checksum = checksum,
                        Location = location,
                    };
                    // The in-memory list and the persisted record are both updated. The
                    // ExportFiles count is what TableMigrationFinished later compares against on
                    // resume.
                    tableExport.ExportFiles.Add(newFile);
                    await _exportResiliency.InsertNewExportFileAsync(location.Key, newFile, tableExport, cancellationToken);

                    // make the transaction durable
                    await uow.CompleteAsync(cancellationToken);
                } while (records.Any());
            }

            // The metadata blob is written after all tables, so it lists every batch and external
            // file. It is skipped when IsEmpty reports nothing to write.
            if (!metadata.IsEmpty())
            {
                await _storageWriter.WriteToStorageAsync(
                    metadata,
                    GenerateBlobLocation(exportIdentifier, metadata.GenerateExportFilename()),
                    cancellationToken);
            }

            return metadata;
        }

        /// <summary>
        /// Returns the existing metadata plus the subset of requested tables that still need work.
        /// For a new export, it persists empty metadata with the default location and returns all
        /// tables.
        /// </summary>
        private async Task<(ExportMetadata metadata, IEnumerable<IFilteredTable> missingTables)> RestoreOrBeginExportAsync(
            string exportIdentifier, 
            IEnumerable<IFilteredTable> tables, 
            CancellationToken cancellationToken)
        {
            var existingMetadata = await _exportResiliency.InitializeAsync(exportIdentifier, cancellationToken);

            if (existingMetadata == null)
            {
                // brand-new export, proceed
                var emptyMetadata = new ExportMetadata(exportIdentifier, _options.Version);
                await _exportResiliency.InsertNewExportAsync(emptyMetadata, GetExportProperties(exportIdentifier),
                    cancellationToken);

                return (emptyMetadata, tables);
            }

            // A table is left out only when its metadata exists and its file count equals the
            // expected batch count. Any table absent from the stored metadata is scheduled.
            var missingTables = new List<IFilteredTable>();
            foreach (var table in tables)
            {
                var metadata = existingMetadata.ExportedData.FirstOrDefault(x =>
                    x.Schema == table.TargetTable.Schema && x.TableName == table.TargetTable.Name);

                if (metadata == null)
                {
                    // table was maybe selected subsequent to the start of the initial export
                    missingTables.Add(table);
                }
                else if (!TableMigrationFinished(metadata))
                {
                    // if the table has been partially exported, schedule the partially exported records for re-exporting
                    missingTables.Add(table);
                }
            }

            return (existingMetadata, missingTables);
        }

        /// <summary>
        /// Reads one batch starting after the stored watermark and builds one dictionary per row
        /// keyed by column name. It persists any external blobs it creates, then saves the last
        /// row's key as the new watermark.
        /// </summary>
        private async Task<List<Dictionary<string, object>>> ReadNextBatchAsync(
            string exportIdentifier,
            IFilteredTable table,
            TableMetadata tableMetadata, 
            CancellationToken cancellationToken)
        {
            // The watermark type is the primary key's CLR type, or null when the table has no
            // primary key.
            var watermarkType = table.TargetTable.PrimaryKey()?.Type.ClrType;
            var tableWatermark =
                await _exportResiliency.GetTableWatermarkAsync(exportIdentifier, table.TargetTable.FullTableName,
                    watermarkType, cancellationToken);

            var selectQuery = table.GenerateBatchSelectQuery(tableWatermark, _options.BatchSize);
            var nextEntries = await _sqlExecutor.ExecuteReaderAsync(selectQuery, async (reader, ct) =>
            {
                var result = new List<Dictionary<string, object>>();
                // The column schema is read once before the rows and indexed by ordinal for each
                // field.
                var columnsMetadata = reader.GetColumnSchema().ToArray();
                while (await reader.ReadAsync(ct))
                {
                    var currentRecord = new Dictionary<string, object>();
                    // reader.FieldCount should be the same between each GetColumnSchema and ReadAsync cycle, however, in the case where multiple "skip records mechanisms" are used, it may cause an IndexOutOfBoundsException
                    // we sincerely hope this won't be the case in our database exporter because this cycle also sets the watermark
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        // the columns of type byte[] or string may be either null, have MaxValue size, or may not be based on the underlying provider
                        if (await reader.IsDBNullAsync(i, ct))
                        {
                            // Database nulls are stored as a null value under the column name, so
                            // every row dictionary has every column.
                            currentRecord.Add(columnsMetadata[i].ColumnName, null);
                            continue;
                        }

                        if (!IsLargeColumn(columnsMetadata[i]))
                        {
                            // Columns that are not large are taken whole through the indexer.
                            currentRecord.Add(columnsMetadata[i].ColumnName, reader[i]);
                            continue;
                        }

                        // Large text is read through a TextReader and large binary through a
                        // Stream. Under SequentialAccess, columns must be read in increasing
                        // ordinal order, which this loop follows.
                        await using var inputStream = columnsMetadata[i].DataType == typeof(string)
                            ? new RawDataStream(reader.GetTextReader(i), null)
                            : new RawDataStream(reader.GetStream(i), null);

                        // Values within InlineValueMaxByteSize are stored directly in the record
                        // as decoded text.
                        var (successfulInlineProcessing, inlineValue) = await TryProcessColumnInline(inputStream);
                        if (successfulInlineProcessing)
                        {
                            currentRecord.Add(columnsMetadata[i].ColumnName, inlineValue);
                            continue;
                        }

                        // When the limit is exceeded, the text already decoded is passed as the
                        // initial content, together with the partly consumed input stream.
                        await using var externalTextStream = new RawDataStream(inputStream, inlineValue);

                        // write external blob as an independent file in the export folder
                        var blobName = $"##EXTERNAL##{Guid.NewGuid():D}";
                        var location = GenerateBlobLocation(exportIdentifier, blobName);
                        // The external blob is written with the reader's token ct, inside the read
                        // callback, before the next row is read.
                        var checksum = await _storageWriter.WriteToStorageAsync(externalTextStream, location, ct);

                        // add external blob to the table export, reference it in the current record and mark it as inserted in the export
                        var newFile = new ExportFile()
                        {
                            Checksum = checksum,
                            Location = GenerateBlobLocation(exportIdentifier, blobName),
                        };

                        tableMetadata.ExternalFiles.Add(newFile);
                        await _exportResiliency.InsertNewExportFileAsync(location.Key, newFile, tableMetadata, cancellationToken);
                        // The record holds the generated blob name in place of the value.
                        currentRecord.Add(columnsMetadata[i].ColumnName, blobName);
                    }

                    result.Add(currentRecord);
                }

                return result;
            }, CommandBehavior.SequentialAccess, cancellationToken);

            // on zero results returned, return what we have on last call
            if (nextEntries == null || !nextEntries.Any())
            {
                // A null or empty result is returned as-is and the watermark is left unchanged;
                // ExportDataAsync then stops the table's loop.
                return nextEntries;
            }

            // save the next starting watermark
            var nextWatermark = nextEntries.Last()[table.TargetTable.PrimaryKey().Name];
            await _exportResiliency.SetTableWatermarkAsync(exportIdentifier, table.TargetTable.FullTableName, nextWatermark, cancellationToken);

            return nextEntries;
        }

        /// <summary>
        /// Runs the table's count query. A null scalar becomes 0.
        /// </summary>
        private async Task<int> GetEntitiesCountAsync(IFilteredTable table, CancellationToken cancellationToken = default)
        {
            var rowsCountQuery = table.GenerateCountQuery();
            return (await _sqlExecutor.ExecuteScalarAsync<int>(rowsCountQuery, cancellationToken)).GetValueOrDefault();
        }

        /// <summary>
        /// Reads the stream in 81920-byte blocks, decoding with _encoding, and stops once a read
        /// returns 0 or the running total exceeds InlineValueMaxByteSize. For example, with a limit
        /// of 100000 and full reads of a 150000-byte value: 81920 bytes are read first, then 68080,
        /// for a total of 150000. That exceeds the limit, so the method returns false with all
        /// 150000 bytes decoded.
        /// </summary>
        private async Task<(bool success, string converted)> TryProcessColumnInline(Stream input)
        {
            // A limit of zero or less disables inlining, so every large value goes to an external
            // blob and the initial content is empty.
            if (_options.InlineValueMaxByteSize <= 0)
            {
                return (false, string.Empty);
            }

            var resultText = new StringBuilder();
            var blockBuffer = new byte[81920];
            var totalBytesRead = 0;
            var decoder = _encoding.GetDecoder();

            int bytesRead;
            do
            {
                bytesRead = await input.ReadAsync(blockBuffer, offset: 0, count: blockBuffer.Length);
                totalBytesRead += bytesRead;

                byte[] usedBuffer;
                // A short read is copied into an exact-size array so the decoder sees only the
                // bytes actually read.
                if (bytesRead < blockBuffer.Length)
                {
                    usedBuffer = new byte[bytesRead];
                    for (var i = 0; i < bytesRead; i++)
                    {
                        usedBuffer[i] = blockBuffer[i];
                    }
                }
                else
                {
                    usedBuffer = blockBuffer;
                }

                // A stateful decoder carries a multi-byte character split across a block boundary
                // over to the next block.
                var flush = bytesRead == 0 || totalBytesRead > _options.InlineValueMaxByteSize;
                var chars = new char[decoder.GetCharCount(usedBuffer, 0, usedBuffer.Length, flush)];
                decoder.GetChars(usedBuffer, 0, usedBuffer.Length, chars, 0, flush);
                resultText.Append(chars);
            } while (bytesRead > 0 && totalBytesRead <= _options.InlineValueMaxByteSize);

            // A value of exactly the limit still counts as inline. Reading continues until a
            // 0-byte read confirms the end.
            return (totalBytesRead <= _options.InlineValueMaxByteSize, resultText.ToString());
        }

        /// <summary>
        /// Each call returns a new location under the export's default folder, with Key set to the
        /// given blob name.
        /// </summary>
        private StorageLocation GenerateBlobLocation(string exportIdentifier, string blobName)
        {
            var incrementalFileLocation = DefaultValues.Location.GetDefaultDatabaseExportLocation(
                _options.ContainerName, exportIdentifier);
            incrementalFileLocation.Key = blobName;

            return incrementalFileLocation;
        }

        /// <summary>
        /// Stores the default export location serialized as JSON under the DefaultLocation key.
        /// </summary>
        private Dictionary<string, string> GetExportProperties(string exportIdentifier)
        {
            return new Dictionary<string, string>
            {
                { "DefaultLocation", JsonConvert.SerializeObject(DefaultValues.Location.GetDefaultDatabaseExportLocation(_options.ContainerName, exportIdentifier)) }
            };
        }

        /// <summary>
        /// Expects one file per batch, which is the ceiling of EntitiesCount divided by BatchSize.
        /// For 2500 rows and a batch size of 1000, DivRem gives 2 with a remainder of 500, so 3
        /// files are expected. A BatchSize of zero makes DivRem throw.
        /// </summary>
        private bool TableMigrationFinished(TableMetadata tableMetadata)
        {
            var expectedFilesCount = Math.DivRem(tableMetadata.EntitiesCount, _options.BatchSize, out var result);
            if (result > 0)
            {
                expectedFilesCount++;
            }

            return tableMetadata.ExportFiles.Count == expectedFilesCount;
        }

        /// <summary>
        /// True only for string or byte[] columns whose reported size is exactly int.MaxValue. A
        /// column with no size is never large.
        /// </summary>
        internal static bool IsLargeColumn(DbColumn columnMetadata)
        {
            return columnMetadata.ColumnSize.HasValue &&
                   columnMetadata.ColumnSize.Value == int.MaxValue &&
                   (columnMetadata.DataType == typeof(string) || columnMetadata.DataType == typeof(byte[]));
        }
    }
}
