using System;
using System.Collections.Generic;
using System.Data;

namespace UiPath.Scheduler.Core.DataAccess;

/// <summary>
/// Mappings between CLR types and SQL Server type names; nullable and enum types are reduced to
/// their underlying type before lookup.
/// </summary>
public static class SqlDbTypeConverter
{
    /// <summary>
    /// decimal maps to Money here but to DbType.Decimal in DbTypeMap, so the two maps differ.
    /// </summary>
    private static readonly Dictionary<Type, SqlDbType> SqlTypeMap = new()
    {
        { typeof(string), SqlDbType.NVarChar },
        { typeof(char[]), SqlDbType.NVarChar },
        { typeof(byte), SqlDbType.TinyInt },
        { typeof(short), SqlDbType.SmallInt },
        { typeof(int), SqlDbType.Int },
        { typeof(long), SqlDbType.BigInt },
        { typeof(byte[]), SqlDbType.Image },
        { typeof(bool), SqlDbType.Bit },
        { typeof(DateTime), SqlDbType.DateTime2 },
        { typeof(DateTimeOffset), SqlDbType.DateTimeOffset },
        { typeof(decimal), SqlDbType.Money },
        { typeof(float), SqlDbType.Real },
        { typeof(double), SqlDbType.Float },
        { typeof(TimeSpan), SqlDbType.Time },
        { typeof(Guid), SqlDbType.UniqueIdentifier },
    };

    private static readonly Dictionary<Type, DbType> DbTypeMap = new()
    {
        { typeof(string), DbType.String },
        { typeof(char[]), DbType.String },
        { typeof(byte), DbType.Byte },
        { typeof(short), DbType.Int16 },
        { typeof(int), DbType.Int32 },
        { typeof(long), DbType.Int64 },
        { typeof(byte[]), DbType.Binary },
        { typeof(bool), DbType.Boolean },
        { typeof(DateTime), DbType.DateTime2 },
        { typeof(DateTimeOffset), DbType.DateTimeOffset },
        { typeof(decimal), DbType.Decimal },
        { typeof(float), DbType.Single },
        { typeof(double), DbType.Double },
        { typeof(TimeSpan), DbType.Time },
        { typeof(Guid), DbType.Guid },
    };

    /// <summary>
    /// Keys are lowercase; callers lower-case the name before lookup, so "NVARCHAR" matches
    /// "nvarchar".
    /// </summary>
    private static readonly Dictionary<string, DbType> DbTypeNameToDbType = new(StringComparer.Ordinal)
    {
        { "bigint", DbType.Int64 },
        { "binary", DbType.Binary },
        { "bit", DbType.Boolean },
        { "char", DbType.AnsiStringFixedLength },
        { "date", DbType.Date },
        { "datetime", DbType.DateTime },
        { "datetime2", DbType.DateTime2 },
        { "datetimeoffset", DbType.DateTimeOffset },
        { "decimal", DbType.Decimal },
        { "float", DbType.Double },
        { "image", DbType.Binary },
        { "int", DbType.Int32 },
        { "money", DbType.Decimal },
        { "numeric", DbType.Decimal },
        { "nchar", DbType.StringFixedLength },
        { "ntext", DbType.String },
        { "nvarchar", DbType.String },
        { "real", DbType.Single },
        { "rowversion", DbType.Binary },
        { "smalldatetime", DbType.DateTime },
        { "smallint", DbType.Int16 },
        { "smallmoney", DbType.Decimal },
        { "text", DbType.String },
        { "time", DbType.Time },
        { "timestamp", DbType.Binary },
        { "tinyint", DbType.Byte },
        { "uniqueidentifier", DbType.Guid },
        { "varbinary", DbType.Binary },
        { "varchar", DbType.AnsiString },
        { "xml", DbType.Xml },
        { "sql_variant", DbType.Object },
    };

    /// <summary>
    /// sql_variant has no entry here, so GetClrTypeFromName returns null for it.
    /// </summary>
    private static readonly Dictionary<string, Type> DbTypeNameToType = new(StringComparer.Ordinal)
        {
            { "tinyint", typeof(byte) },
            { "bit", typeof(bool) },
            { "binary", typeof(byte[]) },
            { "image", typeof(byte[]) },
            { "rowversion", typeof(byte[]) },
            { "timestamp", typeof(byte[]) },
            { "varbinary", typeof(byte[]) },
            { "char", typeof(string) },
            { "nchar", typeof(string) },
            { "ntext", typeof(string) },
            { "nvarchar", typeof(string) },
            { "text", typeof(string) },
            { "varchar", typeof(string) },
            { "xml", typeof(string) },
            { "date", typeof(DateTime) },
            { "datetime", typeof(DateTime) },
            { "datetime2", typeof(DateTime) },
            { "smalldatetime", typeof(DateTime) },
            { "datetimeoffset", typeof(DateTimeOffset) },
            { "time", typeof(TimeSpan) },
            { "bigint", typeof(long) },
            { "int", typeof(int) },
            { "decimal", typeof(decimal) },
            { "money", typeof(decimal) },
            { "numeric", typeof(decimal) },
            { "smallmoney", typeof(decimal) },
            { "float", typeof(double) },
            { "real", typeof(float) },
            { "smallint", typeof(short) },
            { "uniqueidentifier", typeof(Guid) },
        };

    /// <summary>
    /// The generic form strips Nullable and enum before the non-generic overload strips them again;
    /// the result is the same.
    /// </summary>
    public static SqlDbType GetSqlDbType<T>() => GetSqlDbType(GetUnderlyingType(typeof(T)));

    /// <summary>
    /// Throws ArgumentException for unmapped types, for example any class type.
    /// </summary>
    public static SqlDbType GetSqlDbType(Type type)
    {
        var underlyingType = GetUnderlyingType(type);
        if (SqlTypeMap.TryGetValue(underlyingType, out var dbType))
            return dbType;

        // A null type also ends here, and then type.FullName throws NullReferenceException before
        // the ArgumentException is built.
        throw new ArgumentException($"{type.FullName} type cannot be converted to a SqlDbType", nameof(underlyingType));
    }

    public static DbType GetDbType<T>() => GetDbType(typeof(T));

    public static DbType GetDbType(Type type)
    {
        var underlyingType = GetUnderlyingType(type);
        if (DbTypeMap.TryGetValue(underlyingType, out var dbType))
            return dbType;

        throw new ArgumentException($"{type.FullName} type cannot be converted to a DbType", nameof(underlyingType));
    }

    /// <summary>
    /// Unknown or null names fall back to DbType.Object instead of throwing.
    /// </summary>
    public static DbType GetDbTypeFromName(string dbTypeName)
    {
        // ToLower uses the current culture.
        if (dbTypeName != null && DbTypeNameToDbType.TryGetValue(dbTypeName.ToLower(), out var type))
            return type;

        return DbType.Object;
    }

    /// <summary>
    /// Only INT, BIGINT, UNIQUEIDENTIFIER and NVARCHAR(n) are produced; other mapped types throw
    /// NotSupportedException.
    /// </summary>
    public static string GetSqlDbTypeName(Type type, int? size = null)
    {
        var dbType = GetSqlDbType(type);
        switch (dbType)
        {
            case SqlDbType.Int:
                return "INT";
            case SqlDbType.BigInt:
                return "BIGINT";
            case SqlDbType.UniqueIdentifier:
                return "UNIQUEIDENTIFIER";
            case SqlDbType.NVarChar:
                // NVARCHAR needs a length; for example size 50 gives "NVARCHAR(50)".
                if (size is null) throw new ArgumentNullException(nameof(size));
                return $"NVARCHAR({size.Value})";
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Blank names throw, while names that are not recognised return null.
    /// </summary>
    public static Type GetClrTypeFromName(string dbTypeName)
    {
        if (string.IsNullOrWhiteSpace(dbTypeName))
            throw new ArgumentException(nameof(dbTypeName));

        if (DbTypeNameToType.TryGetValue(dbTypeName?.ToLower(), out var type))
            return type;

        return null;
    }

    private static Type GetUnderlyingType(Type type)
    {
        if (type == null)
            return null;

        type = Nullable.GetUnderlyingType(type) ?? type;
        // Enums are reduced to their integral type, so an int-backed enum maps to Int.
        return !type.IsEnum ? type : Enum.GetUnderlyingType(type);
    }
}
