/*
 * Holds the importer's database connection string, the storage type and connection string used to
 * build its reader, and the container where export metadata is looked up.
 */
namespace UiPath.DatabaseOperations.DataMigration.Importer;

public class StorageDatabaseImporterConfiguration
{
    public string DatabaseConnectionString { get; set; }

    public string StorageConnectionString { get; set; }

    public string StorageType { get; set; }

    public string ContainerName { get; set; }
}
