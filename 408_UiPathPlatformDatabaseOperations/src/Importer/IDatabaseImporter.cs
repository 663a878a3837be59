/*
 * Contract for importing the data of one export into an ordered set of target tables, starting
 * from caller-supplied mappings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Importer
{
    public interface IDatabaseImporter
    {
        Task ImportDataAsync(string exportIdentifier, IOrderedTables targetTables, IEnumerable<ImportMapping> initialMappings, CancellationToken cancellationToken);
    }
}
