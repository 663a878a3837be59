using System.Collections.Generic;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.DatabaseOperations.DataMigration.Importer
{
    /// <summary>
    /// Tables in import order: referenced tables before the tables that refer to them.
    /// </summary>
    public interface IOrderedTables : IEnumerable<TableDescription>
    {
        IEnumerable<TableDescription> GetTablesInOrder(IEnumerable<TableDescription> unorderedTables);
    }
}
