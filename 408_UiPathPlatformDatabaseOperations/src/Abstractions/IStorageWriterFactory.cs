/*
 * Creates storage writers from a type and a connection string, optionally with a named hash
 * algorithm and a text encoding.
 */
namespace UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;

public interface IStorageWriterFactory
{
    IStorageWriter CreateWriter(string type, string connectionString);

    IStorageWriter CreateWriter(string type, string connectionString, string hashAlgorithmName, System.Text.Encoding encoding);
}
