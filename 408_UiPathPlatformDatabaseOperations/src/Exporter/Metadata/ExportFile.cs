/*
 * Pairs a stored file's location with the checksum recorded for it.
 */
using UiPath.Storage.Client;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;

public class ExportFile
{
    public StorageLocation Location { get; set; }

    public string Checksum { get; set; }
}
