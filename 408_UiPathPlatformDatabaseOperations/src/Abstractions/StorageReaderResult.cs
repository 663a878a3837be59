/*
 * Pairs a value read from storage with its checksum string.
 */
namespace UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;

public class StorageReaderResult<T>
{
    public T Result { get; set; }

    public string Checksum { get; set; }
}
