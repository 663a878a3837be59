/*
 * Declares the export contract: an exporter takes an export identifier and a set of filtered
 * tables, and asynchronously returns the resulting export metadata.
 */
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;

namespace UiPath.DatabaseOperations.DataMigration.Abstractions;

public interface IDatabaseExporter
{
    Task<ExportMetadata> ExportDataAsync(
        string exportIdentifier,
        IEnumerable<IFilteredTable> tables,
        CancellationToken cancellationToken = default);
}
