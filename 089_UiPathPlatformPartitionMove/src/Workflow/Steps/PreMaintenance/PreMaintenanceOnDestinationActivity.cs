/*
 * Runs the SQL replicator's pre-maintenance move for one partition against a database whose
 * connection string arrives encrypted in the input's peer properties. It decrypts that string with
 * the configured key and builds a database context for it from a new DI scope. It then passes the
 * string and the context to the replicator, together with the configured batch size, included
 * tables, excluded columns and partition id columns. Tracing, start, finish and error logs follow
 * the shared activity pattern, and failures are rethrown so the orchestration sends its failure
 * callback.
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

namespace UiPath.Platform.Partition.Move.Workflow.Steps.PreMaintenance;

public class PreMaintenanceOnDestinationActivity : TaskActivity<PreMaintenanceOnDestinationArgs, string>
{
    private readonly PreMaintenanceOnDestinationConfiguration _configuration;
    private readonly IUiPathLogger<PreMaintenanceOnDestinationActivity> _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly TelemetryClient _telemetry;

    public PreMaintenanceOnDestinationActivity(
        IUiPathLogger<PreMaintenanceOnDestinationActivity> logger,
        IOptions<PreMaintenanceOnDestinationConfiguration> options,
        TelemetryClient telemetry, IServiceProvider serviceProvider)
    {
        _logger = logger;
        _telemetry = telemetry;
        _serviceProvider = serviceProvider;
        // IOptions values are read once here; this instance keeps the configuration it had when it
        // was created.
        _configuration = options.Value;
    }

    protected override string Execute(TaskContext context, PreMaintenanceOnDestinationArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, PreMaintenanceOnDestinationArgs input)
    {
        using var operation =
            _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(
                nameof(PreMaintenanceOnDestinationActivity), input.TracingOperationId,
                input.TracingParentOperationId);

        // BatchSize is logged alongside the ids so each run's log lines show the batch size the
        // replicator used.
        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2} with BatchSize={3}",
            nameof(PreMaintenanceOnDestinationActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii(),
            _configuration.BatchSize.AsNotPii());
        // This runs before the try block. A missing "DatabaseConnectionString" entry (the
        // dictionary indexer throws KeyNotFoundException), null PeerProperties or a decryption
        // failure therefore fails the activity without the error log below.
        var connectionString = EncryptionManager.DecryptString(input.PeerProperties["DatabaseConnectionString"], _configuration.PropertiesApiEncryptionKey);
        var databaseName = _configuration.DatabaseConnectionString;
        
        try
        {
            using var scope = _serviceProvider.CreateScope();
            // The context is built from the decrypted connection string and comes from this scope,
            // so it stays usable only until the scope is disposed at the end of the try.
            var context1 = scope.ServiceProvider
                .GetRequiredService<IConnectionStringDatabaseContextProvider>()
                .GetDbContext(connectionString);

            // The replicator receives both the raw connection string and the context built from
            // it, plus the configured filters. CancellationTokenProvider.Current supplies the
            // cancellation token.
            await scope.ServiceProvider
                .GetRequiredService<ISqlDatabaseReplicator>()
                .PreMaintenanceMoveAsync(connectionString, databaseName, input.MigrationCorrelationId, input.PartitionId,
                    _configuration.BatchSize, context1, _configuration.IncludedTables, _configuration.ExcludedColumns,
                    _configuration.PartitionIdColumns,CancellationTokenProvider.Current);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2} with BatchSize={3}",
                nameof(PreMaintenanceOnDestinationActivity).AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii(),
                _configuration.BatchSize.AsNotPii());

            // Rethrowing fails the activity, so the orchestration skips the success callback.
            throw;
        }
        
        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2} with BatchSize={3}",
            nameof(PreMaintenanceOnDestinationActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii(),
            _configuration.BatchSize.AsNotPii());

        return "ok";
    }
}
