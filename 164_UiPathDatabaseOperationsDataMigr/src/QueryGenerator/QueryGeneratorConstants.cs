/*
 * Aliases and name templates shared by query generation, where "t" is the alias of the target
 * table.
 */
namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    public static class QueryGeneratorConstants
    {
        public const string TargetTableAlias = "t";
        public const string JoinTableAliasTemplate = "s{0}";
        public const string ParameterTemplate = "p{0}";
        public const string KeyParameterTemplate = "key{0}";

        public static string EnsureParameterPrefix(string parameterName)
        {
            // Adds "@" only when it is absent: "key0" becomes "@key0", and "@p1" stays as it is.
            return !parameterName.StartsWith("@") ? "@" + parameterName : parameterName;
        }
    }
}
