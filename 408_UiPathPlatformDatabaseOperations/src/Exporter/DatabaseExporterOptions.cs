/*
 * Holds the settings that DatabaseExporter passes unchanged to the storage exporter.
 */
namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter;

public class DatabaseExporterOptions
{
    public string Version { get; set; }
    public string DatabaseConnectionString { get; set; }
    public string StorageConnectionString { get; set; }
    public string StorageType { get; set; }
    public string ContainerName { get; set; }
    public int BatchSize { get; set; }
    /// <summary>
    /// Defaults to 81920 when not set. BatchSize has no initializer, so it stays 0 unless assigned.
    /// </summary>
    public int InlineValueMaxByteSize { get; set; } = 81920;
}
