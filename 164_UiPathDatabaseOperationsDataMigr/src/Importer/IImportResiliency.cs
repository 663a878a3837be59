using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.DatabaseOperations.DataMigration.Importer
{
    /// <summary>
    /// Keeps the progress of an import and its key mappings; the caller of the importer hands it in.
    /// InitializeAsync returns null when no import was started.
    /// </summary>
    public interface IImportResiliency
    {
        Task<ImportMetadata?> InitializeAsync(string exportIdentifier, CancellationToken cancellationToken = default);

        Task InsertOrUpdateMappings(string exportIdentifier, IEnumerable<ImportMapping> initialMappings, CancellationToken cancellationToken = default);

        /// <summary>
        /// The table holding the source-to-target keys of a table (of its key column, when named).
        /// </summary>
        string GetMappingTableName(TableDescription table, string keyColumnName = null);

        string GetSelfReferencesTableName(TableDescription table);
    }
}
