/*
 * Extension helpers that format a table's bracketed name and select columns from its column list.
 */
using UiPath.Platform.Partition.Move.Sql.Entity;

namespace UiPath.IdentityServer.PartitionMerge;

public static class TableExtensions
{
    public static string TableName(this TableInfo table)
    {
        return $"[{table.Schema}].[{table.Name}]";
    }

    public static IEnumerable<ColumnInfo> PrimaryKeys(this TableInfo table)
    {
        return table.Columns.Where(c => c.IsPrimaryKey);
    }

    public static IEnumerable<ColumnInfo> SelectColumns(this TableInfo table)
    {
        return table.Columns.Where(c => c.IsPrimaryKey == false);
    }

    /// <summary>
    /// Matches the name exactly and case-sensitively, and returns null when no column matches.
    /// </summary>
    public static ColumnInfo PartitionIdColumn(this TableInfo table, string partitionColumnName)
    {
        return table.Columns.FirstOrDefault(c => c.Name == partitionColumnName);
    }
}
