/*
 * Turns a FilterInfo into a single comparison against a named parameter, with one method per
 * operator, all going through one formatter.
 */
namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    public static class SimpleColumnFilters
    {
        public static string GreaterThan(FilterInfo filterInfo)
        {
            return BuildSimpleFiler(filterInfo, ">");
        }

        public static string GreaterOrEqualThan(FilterInfo filterInfo)
        {
            return BuildSimpleFiler(filterInfo, ">=");
        }

        public static string LessThan(FilterInfo filterInfo)
        {
            return BuildSimpleFiler(filterInfo, "<");
        }

        public static string LessOrEqualThan(FilterInfo filterInfo)
        {
            return BuildSimpleFiler(filterInfo, "<=");
        }

        public static string EqualTo(FilterInfo filterInfo)
        {
            return BuildSimpleFiler(filterInfo, "=");
        }

        public static string NotEqualTo(FilterInfo filterInfo)
        {
            return BuildSimpleFiler(filterInfo, "!=");
        }

        private static string BuildSimpleFiler(FilterInfo filterInfo, string operation)
        {
            // A blank or whitespace alias leaves the column unqualified. With name "Age", alias
            // "t", parameter "p0" and ">", the result is "t.[Age] > @p0"; with no alias it is
            // "[Age] > @p0". The parameter always ends up with exactly one "@" prefix.
            return string.IsNullOrWhiteSpace(filterInfo.ColumnAlias)
                ? $"[{filterInfo.ColumnName}] {operation} {QueryGeneratorConstants.EnsureParameterPrefix(filterInfo.ParameterName)}"
                : $"{filterInfo.ColumnAlias}.[{filterInfo.ColumnName}] {operation} {QueryGeneratorConstants.EnsureParameterPrefix(filterInfo.ParameterName)}";
        }
    }
}
