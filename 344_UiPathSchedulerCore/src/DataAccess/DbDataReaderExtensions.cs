using System.Data;
using System.Data.Common;
using System.Reflection;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core.DataAccess;

/// <summary>
/// Reads query results into plain objects and describes the SQL types of result columns.
/// </summary>
public static class DbDataReaderExtensions
{
    private const string ColumnName = "ColumnName";

    /// <summary>
    /// Prefers the provider's column schema and falls back to the schema table when the reader
    /// cannot supply one.
    /// </summary>
    public static string[] GetReaderColumns(this DbDataReader dr)
    {
        if (dr.CanGetColumnSchema())
        {
            return dr.GetColumnSchema().Select(c => c.ColumnName).ToArray();
        }

        using var table = dr.GetSchemaTable();

        var columnNameIndex = table.Columns.IndexOf(ColumnName);

        // Without a ColumnName column in the schema table, result columns cannot be matched to
        // properties, so this throws.
        if (columnNameIndex < 0)
        {
            throw new NotSupportedException($"Column {ColumnName} not found");
        }

        var columnNames = new List<string>(table.Rows.Count);

        foreach (DataRow row in table.Rows)
        {
            // Null or DBNull names are skipped, so the returned array can be shorter than the
            // number of result columns.
            if (row[columnNameIndex] != null && row[columnNameIndex] != DBNull.Value)
            {
                columnNames.Add(row[columnNameIndex].ToString());
            }
        }

        return columnNames.ToArray();
    }

    /// <summary>
    /// Columns are read by position, so columns[i] must name result column i. Properties that have
    /// no matching column, or whose value is null, keep their default values.
    /// </summary>
    public static T Load<T>(this DbDataReader dr, string[] columns, IDictionary<string, PropertyInfo> properties)
        where T : class, new()
        => (T)dr.Load(typeof(T), columns, properties);

    /// <summary>
    /// The same mapping for a row type known only at run time; it needs a parameterless
    /// constructor.
    /// </summary>
    public static object Load(this DbDataReader dr, Type instanceType, string[] columns, IDictionary<string, PropertyInfo> properties)
    {
        var values = new Dictionary<string, object>();

        for (var i = 0; i < columns.Length; i++)
        {
            var value = dr.GetValue(i);

            if (value == DBNull.Value)
            {
                value = null;
            }
            else if (value is DateTime dateTime)
            {
                // Unspecified-kind values are taken as UTC so that callers never see an
                // unspecified kind. Local and Utc values are left as they are.
                if (dateTime.Kind == DateTimeKind.Unspecified)
                {
                    value = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
                }
            }

            values[columns[i]] = value;
        }

        var obj = Activator.CreateInstance(instanceType);

        foreach (var kvp in values)
        {
            if (kvp.Value != null && properties.TryGetValue(kvp.Key, out var property))
            {
                var value = kvp.Value;

                // Integer values for nullable enum properties are converted to the enum first,
                // because SetValue will not convert an int to an enum.
                if (value != null && property.PropertyType.IsNullable(out var type) && type is { IsEnum: true } && value is int v)
                {
                    value = Enum.ToObject(type, v);
                }

                property.SetValue(obj, value);
            }
        }

        return obj;
    }

    /// <summary>
    /// Maps each column name to its DbType, precision, scale and a type name that includes its
    /// size.
    /// </summary>
    public static Dictionary<string, DbTypeInfo> GetColumnTypes(this DbDataReader dr)
    {
        // Characters per byte of ColumnSize. An nvarchar column of 100 bytes becomes nvarchar(50).
        Dictionary<string, int> variableSizeTypes = new()
        {
            { "varchar", 1 },
            { "nvarchar", 2 }
        };

        List<string> scaledTypes = new()
        {
            "datetime2"
        };

        return dr.GetColumnSchema().ToDictionary(
            col => col.ColumnName,
            col =>
            {
                var info = new DbTypeInfo
                {
                    DbType = SqlDbTypeConverter.GetDbTypeFromName(col.DataTypeName),
                    Precision = col.NumericPrecision,
                    Scale = col.NumericScale,
                    DbTypeName = col.DataTypeName
                };

                if (variableSizeTypes.TryGetValue(col.DataTypeName, out var maxEntitySize))
                {
                    info.DbTypeName = col.DataTypeName + '(' +
                                      (col.ColumnSize == int.MaxValue
                                          ? "MAX"
                                          : (col.ColumnSize / maxEntitySize).ToString()) + ')';
                }
                else if (scaledTypes.Contains(col.DataTypeName))
                {
                    // For datetime2 the scale is the fractional-second precision, so datetime2
                    // with scale 7 gives "datetime2(7)".
                    info.DbTypeName = $"{col.DataTypeName}({col.NumericScale})";
                }

                return info;
            });
    }
}
