using System.Collections;
using System.Data;
using System.Runtime.CompilerServices;
using Microsoft.Data.SqlClient;
using Microsoft.Data.SqlClient.Server;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;

/// <summary>
/// Tuples sent to SQL Server as a table-valued parameter: tuple item N is column ValueN. The table
/// type is named after the item types in the given schema, e.g. [resx].[TupleGuidGuidGuidGuid],
/// and has to exist in the database.
/// </summary>
public sealed class TupleTvpCollection : IEnumerable<SqlDataRecord>
{
    private static readonly Dictionary<Type, SqlDbType> ColumnTypes = new()
    {
        { typeof(Guid), SqlDbType.UniqueIdentifier },
        { typeof(long), SqlDbType.BigInt },
        { typeof(int), SqlDbType.Int },
        { typeof(string), SqlDbType.NVarChar },
    };

    private readonly SqlMetaData[] _columns;
    private readonly IEnumerable<ITuple> _rows;

    private TupleTvpCollection(Type[] itemTypes, IEnumerable<ITuple> rows)
    {
        _columns = itemTypes.Select((type, i) => ColumnTypes[type] == SqlDbType.NVarChar
                ? new SqlMetaData($"Value{i + 1}", SqlDbType.NVarChar, SqlMetaData.Max)
                : new SqlMetaData($"Value{i + 1}", ColumnTypes[type]))
            .ToArray();
        _rows = rows;
    }

    public static SqlParameter CreateAsSqlParameter<T1, T2, T3, T4>(IEnumerable<(T1, T2, T3, T4)> rows, string parameterName, string schema)
    {
        var itemTypes = new[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4) };
        var tuples = rows.Cast<ITuple>().ToList();
        return new SqlParameter(parameterName, SqlDbType.Structured)
        {
            TypeName = $"[{schema}].[Tuple{string.Concat(itemTypes.Select(t => t.Name))}]",
            // The client refuses an empty record list: no rows are sent as a null table.
            Value = tuples.Count == 0 ? null : new TupleTvpCollection(itemTypes, tuples),
        };
    }

    public IEnumerator<SqlDataRecord> GetEnumerator()
    {
        foreach (var row in _rows)
        {
            var record = new SqlDataRecord(_columns);
            for (var i = 0; i < _columns.Length; i++)
            {
                record.SetValue(i, row[i]);
            }

            yield return record;
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
