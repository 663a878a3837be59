/*
 * Runs SQL text against a given connection string, returning a row count or a scalar typed as T.
 */
namespace UiPath.TestManagementHub.Common.Services;

using System.Threading.Tasks;

public interface ISqlHelper<T>
{
    Task<int> ExecuteNonQueryAsync(string connectionString, string query);
    Task<T> ExecuteScalarAsync(string connectionString, string query);
}
