/*
 * Import-side resiliency: restores the metadata for an export, stores the caller's initial
 * mappings, and names the mapping table and self-references table for each table.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Importer
{
    public interface IImportResiliency
    {
        Task<ExportMetadata> InitializeAsync(string exportIdentifier, CancellationToken cancellationToken = default);

        Task InsertOrUpdateMappings(string exportIdentifier, IEnumerable<ImportMapping> initialMappings, CancellationToken cancellationToken = default);

        /// <summary>
        /// StorageDatabaseImporter passes a key column only when it looks up a referenced table's
        /// mapping for a foreign key; its other calls leave keyColumnName null.
        /// </summary>
        string GetMappingTableName(TableDescription table, string keyColumnName = null);

        string GetSelfReferencesTableName(TableDescription table);
    }
}
