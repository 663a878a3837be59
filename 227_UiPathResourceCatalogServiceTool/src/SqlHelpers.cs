using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.ResourceCatalogService.Tools.Core;

public static class SqlHelpers
{
    /// <summary>
    /// Reads every row from the query into memory. The connection must already be open. The reader
    /// is passed to map while it is on the current row, so map must read the values then and must
    /// not keep the reader. The parameters are sent with the query.
    /// </summary>
    public static async Task<List<T>> RawSqlQueryToListAsync<T>(this SqlConnection connection, string query, Func<DbDataReader, T> map, CancellationToken cancellationToken = default, params SqlParameter[] parameters)
    {
        await using var command = connection.CreateCommand();
        command.CommandText = query;
        command.CommandType = System.Data.CommandType.Text;
        command.Parameters.AddRange(parameters);
        await using var result = await command.ExecuteReaderAsync(cancellationToken);
        var entities = new List<T>();
        while (await result.ReadAsync(cancellationToken))
        {
            entities.Add(map(result));
        }
        return entities;
    }
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so a query that returns two rows with the same key
    /// makes the whole call fail. The same happens if property returns null for any row.
    /// </summary>
    public static async Task<Dictionary<K, T>> RawSqlQueryToDictionaryAsync<K, T>(this SqlConnection connection, string query, Func<DbDataReader, T> map, Func<T, K> property)
    {
        await using var command = connection.CreateCommand();
        command.CommandText = query;
        command.CommandType = System.Data.CommandType.Text;
        await using var result = await command.ExecuteReaderAsync();
        var entities = new Dictionary<K, T>();
        while (await result.ReadAsync())
        {
            var entity = map(result);
            entities.Add(property(entity), entity);
        }
        return entities;
    }
}
