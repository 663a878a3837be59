/*
 * The column name, alias and parameter name that a filter builder turns into one SQL condition.
 */
namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    public class FilterInfo
    {
        public string ColumnName { get; set; }
        public string ParameterName { get; set; }
        public string ColumnAlias { get; set; }
    }
}
