/*
 * Deletes the partition's rows from the destination database as the first step of the rollback. It
 * reads the connection string, excluded tables and partition-id column map from
 * RollbackOnDestinationConfiguration and opens a new DI scope. From that scope it resolves a
 * database context for the connection string and an ISqlDatabaseCleaner. It then passes the
 * cleaner the context, the configuration values, the migration correlation id and the partition
 * id. Cancellation follows the ambient CancellationTokenProvider token. Errors are logged with the
 * partition and correlation ids and rethrown. Success returns "ok".
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.Sql.Interface;
using UiPath.Platform.Partition.Move.Workflow.Utils;
using static UiPath.Platform.Logging.Abstractions.LoggerExtensions;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Rollback;

public class RollbackOnDestinationActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<RollbackOnDestinationActivity> _logger;
    private readonly RollbackOnDestinationConfiguration _configuration;
    private readonly TelemetryClient _telemetry;
    private readonly IServiceProvider _serviceProvider;

    public RollbackOnDestinationActivity(IUiPathLogger<RollbackOnDestinationActivity> logger,
        IOptions<RollbackOnDestinationConfiguration> options,
        TelemetryClient telemetry,
        IServiceProvider serviceProvider)
    {
        _logger = logger;
        _telemetry = telemetry;
        _serviceProvider = serviceProvider;
        _configuration = options.Value;
    }
    
    protected override string Execute(TaskContext context, BaseArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, BaseArgs input)
    {
        using var operation = _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(nameof(RollbackOnDestinationActivity), input.TracingOperationId, input.TracingParentOperationId);
        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            "RollbackOnDestinationActivity".AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        // The target database comes from this service's configuration, not from the activity
        // input. Every rollback this instance runs therefore cleans the same configured database.
        string connectionString = _configuration.DatabaseConnectionString;

        try
        {
            // Disposing the scope at the end of the block releases the context, the cleaner and
            // anything scoped that they pulled in, once per execution.
            using (var scope = _serviceProvider.CreateScope())
            {
                // The context and the cleaner are resolved from the same scope, so they share any
                // scoped dependencies.
                var dbContext = scope.ServiceProvider.GetRequiredService<IConnectionStringDatabaseContextProvider>().GetDbContext(connectionString);
                // CancellationTokenProvider.Current falls back to CancellationToken.None when no
                // token has been set for this async flow, in which case the cleanup cannot be
                // cancelled from outside.
                await scope.ServiceProvider.GetRequiredService<ISqlDatabaseCleaner>().CleanAsync(
                    connectionStringSource: connectionString,
                    operationId: input.MigrationCorrelationId,
                    partitionId: input.PartitionId,
                    dbContext: dbContext,
                    excludedTables: _configuration.ExcludedTables,
                    partitionIdColumn: _configuration.PartitionIdColumns,
                    cancellationToken: CancellationTokenProvider.Current);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
                "RollbackOnDestinationActivity".AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii());
            // The rethrow reaches RollbackOnDestinationOrchestration, which skips the remaining
            // steps and schedules the fail-fast callback.
            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            "RollbackOnDestinationActivity".AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
