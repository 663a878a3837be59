/*
 * Reports the Test Manager database as Healthy only when a connection can be prepared from the
 * TestManagementDbContext and a trivial query runs on it. Each failing stage is logged with its
 * own message and returns Unhealthy without rethrowing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.TestManagement.Persistence;

namespace UiPath.TestManagementHub.WebAPI.HealthChecks;

/// <summary>
///  Health for Test Manager Database
/// </summary>

[ExcludeFromCodeCoverage]
public class TestManagerDatabaseHealthCheck : IHealthCheck
{
    private readonly ILogger<TestManagerDatabaseHealthCheck> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public TestManagerDatabaseHealthCheck(
        ILogger<TestManagerDatabaseHealthCheck> logger,
        IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
    }

    /// <summary>
    /// Status based on the ability to establish a TestManagement DB connection and to perform a simple query
    /// </summary>
    public async Task<HealthCheckResult> CheckHealthAsync(
        HealthCheckContext context,
        CancellationToken cancellationToken = default)
    {
        // A new scope gives this check its own DbContext, which is disposed with the scope when
        // the method returns.
        using var scope = _serviceScopeFactory.CreateScope();
        var databaseDataflow = scope.ServiceProvider.GetRequiredService<TestManagementDbContext>().Database;
        SqlConnection connection;
        try
        {
            // The ! only suppresses the nullable warning; any exception while preparing,
            // cancellation included, is logged and yields Unhealthy.
            connection = (await databaseDataflow.GetDbConnection().PrepareDbConnection(cancellationToken))!;
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Fail to prepare database connection for the health check.");
            return new HealthCheckResult(HealthStatus.Unhealthy);
        }

        const string query = @"SELECT 1;";

        try
        {
            // The connection is disposed after the command, and that disposal sits inside the same
            // try, so a failing close also yields Unhealthy.
            await using (connection)
            await using (var command = new SqlCommand(query, connection))
            {
                // Only whether SELECT 1 runs without throwing matters; its result is never read,
                // so ExecuteNonQueryAsync is enough.
                await command.ExecuteNonQueryAsync(cancellationToken);
            }
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Fail to query database for the health check.");
            return new HealthCheckResult(HealthStatus.Unhealthy);
        }
        
        return new HealthCheckResult(HealthStatus.Healthy);
    }
}
