using UiPath.Storage.Client;

namespace UiPath.DatabaseOperations.DataMigration.Metadata
{
    /// <summary>
    /// A stored export file: where it is, besides its identifier and checksum.
    /// </summary>
    public class ExportFile : OperationFile
    {
        public StorageLocation Location { get; set; }
    }
}
