/*
 * Contract for reading the table, column and relation structure of a database.
 */
namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

public interface IDatabaseExplorer
{
    Task<IEnumerable<TableDescription>> ExtractTableStructureAsync(CancellationToken cancellationToken = default);
}
