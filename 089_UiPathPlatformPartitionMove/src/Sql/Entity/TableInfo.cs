/*
 * Holds a table's schema, name and columns, and a per-table count of copied rows.
 */
using System.Collections.Generic;

namespace UiPath.Platform.Partition.Move.Sql.Entity
{
    public class TableInfo
    {
        public string? Name { get; set; }
        public string? Schema { get; set; }
        public bool HasEntityId { get; set; }
        /// <summary>
        /// Bracket-quoted name: schema Sales and name Orders give [Sales].[Orders], which is also
        /// the table key for watermark rows.
        /// </summary>
        public string FullTableName => $"[{Schema}].[{Name}]";
        public List<ColumnInfo> Columns { get; } = new List<ColumnInfo>();
    }

    public class TableStats
    {
        public string? TableName { get; set; }
        public int RowsCopied { get; set; }
    }
}
