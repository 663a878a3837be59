/*
 * A column name and a value that batch queries start strictly after.
 */
namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    public class ColumnWatermark
    {
        public string ColumnName { get; set; }
        public object Value { get; set; }
    }
}
