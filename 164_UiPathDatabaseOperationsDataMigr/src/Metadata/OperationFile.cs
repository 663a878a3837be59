namespace UiPath.DatabaseOperations.DataMigration.Metadata
{
    /// <summary>
    /// A file handled by an export or an import, with the checksum of its content.
    /// </summary>
    public class OperationFile
    {
        public string Identifier { get; set; }

        public string Checksum { get; set; }
    }
}
