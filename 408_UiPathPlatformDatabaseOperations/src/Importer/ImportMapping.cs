/*
 * Pairs a table name with a source row identifier and its target identifier.
 */
namespace UiPath.Platform.DatabaseOperations.DataMigration.Importer
{
    public class ImportMapping
    {
        public string TableName { get; set; }
        public long SourceId { get; set; }
        public long TargetId { get; set; }
    }
}
