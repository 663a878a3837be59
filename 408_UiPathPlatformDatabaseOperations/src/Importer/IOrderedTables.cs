/*
 * An enumerable of table descriptions that can also order any other set of tables.
 */
using System.Collections.Generic;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Importer
{
    public interface IOrderedTables : IEnumerable<TableDescription>
    {
        IEnumerable<TableDescription> GetTablesInOrder(IEnumerable<TableDescription> unorderedTables);
    }
}
