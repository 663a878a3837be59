namespace UiPath.DatabaseOperations.DataMigration.Exporter;

public class StorageDatabaseExporterOptions
{
    public string? Version { get; set; }

    public string DatabaseConnectionString { get; set; } = null!;

    public string StorageConnectionString { get; set; } = null!;

    public string StorageType { get; set; } = null!;

    public string ContainerName { get; set; } = null!;

    /// <summary>
    /// How many rows should be read into memory per batch
    /// </summary>
    public int BatchSize { get; set; }

    /// <summary>
    /// How big can a large string or byte array be to be inlined instead of being exported externally
    /// </summary>
    public int InlineValueMaxByteSize { get; set; } = -1;

    /// <summary>
    /// Setting this value to true will make the exporter output the column's value directly
    /// into the resulted json file instead of streaming it into an external blob
    /// BUT this will not guarantee constant memory usage
    /// </summary>
    public bool EnforceInlineColumnExport { get; set; } = true;
}
