/*
 * A settings container of connection strings, storage type, container and size limits. Both
 * integers are 0 until set.
 */
namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter;

public class ExporterConfiguration
{
    public string DatabaseConnectionString { get; set; }
    public string StorageConnectionString { get; set; }
    public string StorageType { get; set; }
    public string ContainerName { get; set; }
    public int BatchSize { get; set; }
    public int ValueMaxSize { get; set; }
}
