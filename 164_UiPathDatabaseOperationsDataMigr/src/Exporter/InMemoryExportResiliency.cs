/*
 * Keeps per-table export watermarks in memory only, keyed first by export identifier and then by
 * table name. Export, table and file bookkeeping calls complete without storing anything, and
 * initialization always reports no stored export metadata. The nested concurrent dictionaries let
 * tables read and write watermarks concurrently without extra locking.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;
namespace UiPath.DatabaseOperations.DataMigration.Exporter
{
    internal class InMemoryExportResiliency : IExportResiliency
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, TableWatermark>> _watermarks = new();

        /// <summary>
        /// This shared instance holds its own store, separate from instances created with new, such
        /// as the builder's default.
        /// </summary>
        public static IExportResiliency Instance { get; } = new InMemoryExportResiliency();

        /// <summary>
        /// Returns null for any identifier, since no export metadata is ever kept.
        /// </summary>
        public Task<ExportMetadata?> InitializeAsync(string exportIdentifier, CancellationToken cancellationToken = default) => Task.FromResult<ExportMetadata?>(null);

        public Task InsertNewExportAsync(ExportMetadata exportMetadata, Dictionary<string, string?> exportProperties, CancellationToken cancellationToken = default) => Task.CompletedTask;

        public Task InsertNewExportTableAsync(string exportIdentifier, TableMetadata tableMetadata, CancellationToken cancellationToken = default) => Task.CompletedTask;

        public Task InsertNewExportFileAsync(string exportIdentifier, ExportFile exportFile, TableMetadata parentTable, CancellationToken cancellationToken = default) => Task.CompletedTask;
        /// <summary>
        /// Yields null both when the export has never stored a watermark and when only other tables
        /// of that export have.
        /// </summary>
        public Task<TableWatermark?> GetTableWatermarkAsync(string exportIdentifier, string tableName, CancellationToken cancellationToken = default)
        {
            if (!_watermarks.TryGetValue(exportIdentifier, out var exportWatermarks))
            {
                return Task.FromResult<TableWatermark?>(null);
            }

            return Task.FromResult(exportWatermarks.TryGetValue(tableName, out var watermark) ? watermark : null);
        }

        public Task SetTableWatermarkAsync(string exportIdentifier, string tableName, TableWatermark newValue, CancellationToken cancellationToken = default)
        {
            // GetOrAdd creates the inner dictionary on first use for an export, and the indexer
            // then inserts or overwrites, so the latest value for a table wins.
            _watermarks.GetOrAdd(exportIdentifier, _ => new())[tableName] = newValue;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stored watermarks are not removed here, so they stay for the life of this object.
        /// </summary>
        public Task CleanupAsync(string exportIdentifier, CancellationToken cancellationToken = default) => Task.CompletedTask;
    }
}
