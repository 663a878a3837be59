/*
 * Persists an export's progress under its export identifier. InitializeAsync yields the
 * ExportMetadata for that identifier. The insert methods record the export with its string
 * properties, then each table, then each file under its parent table's metadata. Watermarks are
 * read per table with the CLR type the caller expects and written back as object. CleanupAsync
 * takes only the identifier and the token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter
{
    public interface IExportResiliency
    {
        Task<ExportMetadata> InitializeAsync(string exportIdentifier, CancellationToken cancellationToken = default);

        Task InsertNewExportAsync(ExportMetadata exportMetadata, Dictionary<string, string> exportProperties, CancellationToken cancellationToken = default);

        Task InsertNewExportTableAsync(string exportIdentifier, TableMetadata tableMetadata, CancellationToken cancellationToken = default);

        Task InsertNewExportFileAsync(string exportIdentifier, ExportFile exportFile, TableMetadata parentTable, CancellationToken cancellationToken = default);

        Task<object> GetTableWatermarkAsync(string exportIdentifier, string tableName, System.Type watermarkType, CancellationToken cancellationToken = default);

        Task SetTableWatermarkAsync(string exportIdentifier, string tableName, object newValue, CancellationToken cancellationToken = default);

        Task CleanupAsync(string exportIdentifier, CancellationToken cancellationToken = default);
    }
}
