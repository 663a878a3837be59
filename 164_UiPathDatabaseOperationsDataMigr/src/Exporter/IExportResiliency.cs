using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;

namespace UiPath.DatabaseOperations.DataMigration.Exporter
{
    /// <summary>
    /// Keeps the progress of an export (the export, its tables, its files and each table's watermark)
    /// so that an interrupted export resumes; InitializeAsync returns null when none was started.
    /// </summary>
    public interface IExportResiliency
    {
        Task<ExportMetadata?> InitializeAsync(string exportIdentifier, CancellationToken cancellationToken = default);

        Task InsertNewExportAsync(ExportMetadata exportMetadata, Dictionary<string, string?> exportProperties, CancellationToken cancellationToken = default);

        Task InsertNewExportTableAsync(string exportIdentifier, TableMetadata tableMetadata, CancellationToken cancellationToken = default);

        Task InsertNewExportFileAsync(string exportIdentifier, ExportFile exportFile, TableMetadata parentTable, CancellationToken cancellationToken = default);

        Task<TableWatermark?> GetTableWatermarkAsync(string exportIdentifier, string tableName, CancellationToken cancellationToken = default);

        Task SetTableWatermarkAsync(string exportIdentifier, string tableName, TableWatermark newValue, CancellationToken cancellationToken = default);

        Task CleanupAsync(string exportIdentifier, CancellationToken cancellationToken = default);
    }
}
