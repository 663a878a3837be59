using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions
{
    public static class ColumnDescriptionExtensions
    {
        private static readonly string[] SizedTypes = { "char", "varchar", "nchar", "nvarchar", "binary", "varbinary" };
        private static readonly string[] PrecisionTypes = { "decimal", "numeric" };

        /// <summary>
        /// The column as written in a CREATE TABLE: "[Name] type[(size)] [NOT ]NULL"; a size of -1 is MAX,
        /// decimal and numeric columns keep their precision and scale.
        /// </summary>
        public static string GenerateColumnDefinition(this ColumnDescription column)
        {
            var typeName = column.Type.DbTypeName;
            var size = string.Empty;
            if (SizedTypes.Contains(typeName.ToLowerInvariant()) && column.Type.MaxLength.HasValue)
            {
                size = column.Type.MaxLength == -1 ? "(MAX)" : $"({column.Type.MaxLength})";
            }
            else if (PrecisionTypes.Contains(typeName.ToLowerInvariant()) && column.Type.Precision.HasValue)
            {
                size = $"({column.Type.Precision},{column.Type.Scale ?? 0})";
            }

            return $"[{column.Name}] {typeName}{size} {(column.IsNullable ? "NULL" : "NOT NULL")}";
        }
    }
}
