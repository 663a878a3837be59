using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DatabaseOperations.DataMigration.Metadata;

namespace UiPath.DatabaseOperations.DataMigration.Importer
{
    /// <summary>
    /// Imports an export into the target tables, starting from the given key mappings.
    /// </summary>
    public interface IDatabaseImporter
    {
        Task<ImportMetadata> ImportDataAsync(string exportIdentifier, IOrderedTables targetTables, IEnumerable<ImportMapping> initialMappings, CancellationToken cancellationToken);
    }
}
