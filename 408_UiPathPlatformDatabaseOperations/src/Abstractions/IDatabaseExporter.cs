/*
 * Contract for exporting a set of filtered tables under one export identifier, returning the
 * ExportMetadata that describes what was written; cancellation is optional.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Abstractions
{
    public interface IDatabaseExporter
    {
        Task<ExportMetadata> ExportDataAsync(string exportIdentifier, IEnumerable<IFilteredTable> tables, CancellationToken cancellationToken = default);
    }
}
