/*
 * Maps a storage type name and a connection string to a storage writer or a storage reader.
 */
namespace UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;

public interface IStorageHandlerResolver
{
    IStorageWriter CreateWriter(string type, string connectionString);

    IStorageReader CreateReader(string type, string connectionString);
}
