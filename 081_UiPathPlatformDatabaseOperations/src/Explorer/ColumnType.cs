/*
 * Adds the matching CLR type and an optional maximum length to database type information.
 */
using UiPath.Platform.DatabaseOperations.Core.DataAccess;

namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer
{
    public class ColumnType : DbTypeInfo
    {
        public Type ClrType { get; set; }
        public int? MaxLength { get; set; }
    }
}
