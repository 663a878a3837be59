using System.Linq;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions
{
    public static class TableDescriptionExtensions
    {
        /// <summary>
        /// Returns only the first key column, so a composite key gives one column; null when the
        /// table or its column list is null.
        /// </summary>
        public static ColumnDescription PrimaryKey(this TableDescription table)
        {
            return table?.Columns?.FirstOrDefault(x => x.IsKey);
        }

        /// <summary>
        /// Self and other associations split on the full "[schema].[name]", so together they cover
        /// every association exactly once.
        /// </summary>
        /// <summary>
        /// All the key columns of the table, in column order (several for a composite key).
        /// </summary>
        public static IEnumerable<ColumnDescription> PrimaryKeys(this TableDescription table)
        {
            return table?.Columns?.Where(x => x.IsKey) ?? Enumerable.Empty<ColumnDescription>();
        }

        /// <summary>
        /// The key column of that name, or null.
        /// </summary>
        public static ColumnDescription PrimaryKey(this TableDescription table, string columnName)
        {
            return table.PrimaryKeys().FirstOrDefault(x => x.Name == columnName);
        }

        public static IEnumerable<AssociationDescription> AssociationsToSelf(this TableDescription table)
        {
            return table.Associations.Where(a => a.Reference.FullTableName == table.FullTableName);
        }

        public static IEnumerable<AssociationDescription> AssociationsToOthers(this TableDescription table)
        {
            return table.Associations.Where(a => a.Reference.FullTableName != table.FullTableName);
        }
    }
}
