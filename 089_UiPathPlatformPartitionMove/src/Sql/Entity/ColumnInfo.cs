/*
 * Describes a table column as read from the Entity Framework model, with its CLR type, store type
 * text and maximum length kept together; the cleaner compares the store type text to choose a
 * parameter type.
 */
using System;

namespace UiPath.Platform.Partition.Move.Sql.Entity
{
    public class ColumnInfo
    {
        public bool IsPrimaryKey { get; set; }
        public string? Name { get; set; }
        public bool IsNullable { get; set; }
        public ColumnType? Type { get; set; }
    }

    public class ColumnType
    {
        public Type? ClrType { get; set; }
        public string? SqlType { get; set; }
        public int? MaxLength { get; set; }
    }
}
