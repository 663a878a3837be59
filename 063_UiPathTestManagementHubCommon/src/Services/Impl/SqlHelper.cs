/*
 * Runs a raw SQL statement against a connection string and returns either the affected-row count
 * or a single scalar cast to T. Each attempt is wrapped in Retry.IfThrowsAsync.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using UiPath.TestManagementHub.Common.Helper;

namespace UiPath.TestManagementHub.Common.Services.Impl;

[ExcludeFromCodeCoverage]
public class SqlHelper<T>: ISqlHelper<T>
{
    public async Task<int> ExecuteNonQueryAsync(string connectionString, string query)
    {
        int rowsAffected = await Retry.IfThrowsAsync(async () =>
        {
            // Connection and command are created inside the delegate, so each retry starts with a
            // fresh connection instead of reusing one that failed.
            await using SqlConnection connection = new(connectionString);

            await connection.OpenAsync().ConfigureAwait(false);

            await using SqlCommand command = new(query,connection);

            return await command.ExecuteNonQueryAsync();
        }
        );

        return rowsAffected;
    }

    public async Task<T> ExecuteScalarAsync(string connectionString, string query)
    {
        object executionResult = await Retry.IfThrowsAsync(async () =>
        {
            await using SqlConnection connection = new(connectionString);

            await connection.OpenAsync().ConfigureAwait(false);

            await using SqlCommand command = new(query,connection);

            return await command.ExecuteScalarAsync();
        }
        );

        // No rows give null, which throws when T is a value type; a NULL column gives
        // DBNull.Value, which casts only to object or DBNull.
        return (T)executionResult;
    }
}
