/*
 * Builds the T-SQL text for the partition copy and clean-up. The copy pages through a partition's
 * rows by key into a temp table, then inserts them into the target and records the highest key
 * copied as a watermark. Watermark rows live in one table per key kind (int/long, Guid, string) in
 * the given schema, keyed by PartitionId and TableName. A composite key is treated as the string
 * formed by concatenating its columns in order, both for paging and for the watermark.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using UiPath.Platform.Partition.Move.Sql.Entity;

namespace UiPath.Platform.Partition.Move.Sql;

public static class SqlStatementGenerator
{
    public const int SqlCommandTimeoutSeconds = 120;

    /// <summary>
    /// DBNull becomes default(T), for example 0 for int or null for string. A value that is already
    /// T is unboxed directly. Anything else goes through Convert.ChangeType, so a boxed long 5
    /// becomes int 5, and values out of range throw OverflowException.
    /// </summary>
    public static T ConvertTo<T>(object result)
    {
        if (Convert.IsDBNull(result))
        {
            return default(T);
        }
        if (result is T)
        {
            return (T)result;
        }
        return (T)Convert.ChangeType(result, typeof(T));
    }

    /// <summary>
    /// A composite key maps to NVarChar because its watermark is a concatenated string. For a
    /// single key, nvarchar is matched by prefix, so "nvarchar(50)" works. Other types throw, and
    /// an empty key list fails on FirstOrDefault.
    /// </summary>
    public static SqlDbType ToSqlType(IEnumerable<ColumnInfo> keyColumns)
    {
        if (keyColumns.Count() > 1)
        {
            return SqlDbType.NVarChar;
        }
        string sqlType = keyColumns.FirstOrDefault().Type.SqlType;
        if (sqlType == "uniqueidentifier")
        {
            return SqlDbType.UniqueIdentifier;
        }
        if (sqlType == "int")
        {
            return SqlDbType.Int;
        }
        if (sqlType == "bigint")
        {
            return SqlDbType.BigInt;
        }
        if (sqlType.StartsWith("nvarchar"))
        {
            return SqlDbType.NVarChar;
        }
        throw new NotImplementedException("Unsupported type " + sqlType);
    }
    public static string GetSelectColumnsSql(Guid partitionId, string fullTableName, IEnumerable<ColumnInfo> keyColumns, ColumnInfo partionIdColumn, IEnumerable<ColumnInfo> selectedColumns, int maxRows)
    {
        string keyColumnNames = GetKeyColumnNames(keyColumns);
        var queryBuilder = new StringBuilder($"SELECT TOP({maxRows}) ");
        queryBuilder.Append(string.Join(", ", selectedColumns.Select(c => "[" + c.Name + "]")));
        queryBuilder.Append($" FROM {fullTableName}");
        queryBuilder.Append($" WHERE [{partionIdColumn.Name}] = '{partitionId}'");
        // For a composite key, the comparison and ordering use CONCAT of the columns. The keys (1,
        // 'b') and (12, '') both give '1b' and '12', which are ordered as strings.
        queryBuilder.Append($" AND {keyColumnNames} > @startId");
        queryBuilder.Append($" ORDER BY {keyColumnNames} ASC");
        return queryBuilder.ToString();
    }

    public static string GetInsertSql<T>(Guid partitionId, string schema, string fullTableName, IEnumerable<ColumnInfo> keyColumns, IEnumerable<ColumnInfo> selectedColumns, string tmpTableName, bool includeKeyCol = true)
    {
        if (!includeKeyCol)
        {
            selectedColumns = selectedColumns.Except(keyColumns);
        }
        string watermarkType = GetWatermarkType(keyColumns);
        return $"\r\n                DECLARE @rowCount int = 0\r\n                INSERT INTO {fullTableName}\r\n                ({string.Join(", ", selectedColumns.Select((ColumnInfo c) => "[" + c.Name + "]"))})\r\n                SELECT {string.Join(", ", selectedColumns.Select((ColumnInfo c) => "[" + c.Name + "]"))}\r\n                FROM {tmpTableName}\r\n                SELECT @rowCount = @@ROWCOUNT\r\n                DECLARE @watermark {watermarkType}\r\n                SELECT @watermark = MAX({GetKeyColumnNames(keyColumns)}) FROM {tmpTableName}\r\n                DECLARE @finalWatermark {watermarkType} = ISNULL(@inputWatermark, @watermark)\r\n                UPDATE {GetWatermarkTableName<T>(schema)}\r\n                    SET Watermark = @finalWatermark\r\n                WHERE [PartitionId] = '{partitionId.ToString("D")}' AND [TableName] = '{fullTableName}'\r\n                IF @@ROWCOUNT = 0\r\n                    INSERT INTO {GetWatermarkTableName<T>(schema)} ([PartitionId], [Watermark], [TableName])\r\n                    VALUES ('{partitionId.ToString("D")}', @finalWatermark, '{fullTableName}')\r\n                SELECT @finalWatermark AS [Watermark], @rowCount AS [RowCount]";
    }

    /// <summary>
    /// An existing temp table is reused and emptied instead of being recreated. The tempdb.. lookup
    /// expects tmpTableName to be a #temporary table name.
    /// </summary>
    public static string PrepareTmpTableSql(IEnumerable<ColumnInfo> columns, string tmpTableName)
    {
        return $"\r\n                IF OBJECT_ID('tempdb..{tmpTableName}') IS NOT NULL\r\n                    TRUNCATE TABLE {tmpTableName}\r\n                ELSE {CreateTmpTableSql(columns, tmpTableName)}";
    }

    public static string GetWatermarkSql<T>(string schema)
    {
        return "\r\n                SELECT [Watermark]\r\n                FROM " + GetWatermarkTableName<T>(schema) + "\r\n                WHERE [PartitionId] = @partitionId AND [TableName] = @tableName";
    }

    /// <summary>
    /// Deletes every watermark row for the partition across all tables. It is a no-op if the
    /// watermark table does not exist yet.
    /// </summary>
    public static string DeleteWatermarkSql<T>(string schema)
    {
        return $"\r\n                IF OBJECT_ID(N'{GetWatermarkTableName<T>(schema)}', N'U') IS NOT NULL\r\n                BEGIN\r\n                    DELETE FROM {GetWatermarkTableName<T>(schema)}\r\n                    WHERE [PartitionId] = @partitionId\r\n                END";
    }

    /// <summary>
    /// The Watermark column type follows T through GetWatermarkType&lt;T&gt;, so the int/long table
    /// stores BIGINT.
    /// </summary>
    public static string CreateWatermarkTableIfNotExistSql<T>(string schema)
    {
        return $"\r\n                IF OBJECT_ID(N'{GetWatermarkTableName<T>(schema)}', N'U') IS NULL \r\n                BEGIN \r\n                    CREATE TABLE {GetWatermarkTableName<T>(schema)}\r\n                    (\r\n                        PartitionId UNIQUEIDENTIFIER NOT NULL,\r\n                        TableName NVARCHAR(256) NOT NULL,\r\n                        Watermark {GetWatermarkType<T>()} NOT NULL\r\n                    )\r\n                END";
    }

    /// <summary>
    /// A composite key uses NVARCHAR(200), matching the string watermark table. A single key
    /// declares its own SQL type, for example "int" or "uniqueidentifier".
    /// </summary>
    private static string GetWatermarkType(IEnumerable<ColumnInfo> keyColumns)
    {
        if (keyColumns.Count() != 1)
        {
            return "[NVARCHAR](200)";
        }
        string sqlType = keyColumns.SingleOrDefault().Type.SqlType;
        // A bare nvarchar declares a single character, so it takes the watermark column's length.
        return sqlType == "nvarchar" ? GetWatermarkType<string>() : sqlType;
    }

    /// <summary>
    /// A single key gives "[Id]". The keys A and B give "CONCAT([A], [B])", which is used in WHERE,
    /// ORDER BY and MAX alike.
    /// </summary>
    private static string GetKeyColumnNames(IEnumerable<ColumnInfo> keyColumns)
    {
        if (keyColumns.Count() == 1)
        {
            return "[" + keyColumns.SingleOrDefault().Name + "]";
        }
        return "CONCAT(" + string.Join(", ", keyColumns.Select((ColumnInfo c) => "[" + c.Name + "]")) + ")";
    }

    /// <summary>
    /// Only a bare "nvarchar" gets a length appended. A MaxLength of 50 gives "[Name]
    /// nvarchar(50)", while a null or non-positive MaxLength gives "(max)".
    /// </summary>
    private static string GetColumnSqlDef(ColumnInfo column)
    {
        StringBuilder columnDefinition = new StringBuilder("[" + column.Name + "] " + column.Type.SqlType);
        if (column.Type.SqlType == "nvarchar")
        {
            int? maxLength = column.Type.MaxLength;
            columnDefinition.Append((maxLength > 0) ? $"({column.Type.MaxLength})" : "(max)");
        }
        return columnDefinition.ToString();
    }

    private static string GetTmpTableColumnsDef(IEnumerable<ColumnInfo> columns)
    {
        return string.Join(", ", columns.Select((ColumnInfo c) => GetColumnSqlDef(c)));
    }

    private static string CreateTmpTableSql(IEnumerable<ColumnInfo> columns, string tmpTableName)
    {
        return $"\r\n            CREATE TABLE {tmpTableName}\r\n            (\r\n                {GetTmpTableColumnsDef(columns)}\r\n            )";
    }

    /// <summary>
    /// int and long share one table, so the key kind, not the exact CLR type, selects the table.
    /// Any other T throws.
    /// </summary>
    public static string GetWatermarkTableName<T>(string schema)
    {
        if (typeof(T) == typeof(int) || typeof(T) == typeof(long))
        {
            return "[" + schema + "].[PartitionMoveIntWatermarks]";
        }
        if (typeof(T) == typeof(Guid))
        {
            return "[" + schema + "].[PartitionMoveGuidWatermarks]";
        }
        if (typeof(T) == typeof(string))
        {
            return "[" + schema + "].[PartitionMoveStringWatermarks]";
        }
        throw new NotImplementedException(typeof(T).Name + " type not supported");
    }

    /// <summary>
    /// BIGINT covers both int and long keys. The string size matches the one GetWatermarkType uses
    /// for composite keys.
    /// </summary>
    public static string GetWatermarkType<T>()
    {
        if (typeof(T) == typeof(int) || typeof(T) == typeof(long))
        {
            return "BIGINT";
        }
        if (typeof(T) == typeof(Guid))
        {
            return "UNIQUEIDENTIFIER";
        }
        if (typeof(T) == typeof(string))
        {
            return "[NVARCHAR](200)";
        }
        throw new NotImplementedException(typeof(T).Name + " type not supported");
    }

    public static string DeleteSourceDataSql(string fullTableName, string partitionIdColumnName)
    {
        return $"\r\n                DECLARE @rows int\r\n                SET @rows = 1000\r\n\r\n                WHILE @rows > 0\r\n                BEGIN\r\n\t                BEGIN TRAN\r\n \t\t                DELETE TOP(@rows) FROM {fullTableName}\r\n                        WHERE [{partitionIdColumnName}] = @partitionId\r\n                        SET @rows = @@rowcount\r\n\t                COMMIT TRAN\r\n                END";
    }
}
