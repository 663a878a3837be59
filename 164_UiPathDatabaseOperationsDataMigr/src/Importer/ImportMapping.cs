/*
 * Holds one table's pairing of a source id with a target id.
 */
namespace UiPath.DatabaseOperations.DataMigration.Importer
{
    public class ImportMapping
    {
        public string TableName { get; set; }

        public long SourceId { get; set; }

        public long TargetId { get; set; }
    }
}
