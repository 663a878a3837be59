/*
 * Copies one partition's data from a source database into this side's database as a durable task
 * step. The source connection string arrives encrypted in the input's peer properties and is
 * decrypted with a configured key. The destination and all tuning (batch size, excluded tables and
 * columns, partition id columns) come from configuration. A fresh DI scope per run supplies a
 * source database context and the replicator that does the copy. Failures are logged and rethrown
 * so the calling orchestration sees them.
 */
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.Sql.Interface;
using UiPath.Platform.Partition.Move.Workflow.Utils;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.DataMove;

public class DataMoveOnDestinationActivity : TaskActivity<DataMoveOnDestinationArgs, string>
{
    private readonly IUiPathLogger<DataMoveOnDestinationActivity> _logger;
    private readonly DataMoveOnDestinationConfiguration _configuration;
    private readonly TelemetryClient _telemetry;
    /// <summary>
    /// Used to open a new scope on each run, so scoped services such as the database context are
    /// resolved fresh and disposed when the copy ends.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    public DataMoveOnDestinationActivity(IUiPathLogger<DataMoveOnDestinationActivity> logger, IOptions<DataMoveOnDestinationConfiguration> options, TelemetryClient telemetry, IServiceProvider serviceProvider)
    {
        _logger = logger;
        _telemetry = telemetry;
        _serviceProvider = serviceProvider;
        _configuration = options.Value;
    }

    protected override string Execute(TaskContext context, DataMoveOnDestinationArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, DataMoveOnDestinationArgs input)
    {
        // The operation joins the caller's trace through the two tracing ids. It is disposed when
        // the method returns or throws, which ends the request telemetry.
        using var _ = _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(nameof(DataMoveOnDestinationActivity), input.TracingOperationId, input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2} with BatchSize={3}", nameof(DataMoveOnDestinationActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii(), _configuration.BatchSize.AsNotPii());

        // This runs before the try block, so a failed lookup of the "DatabaseConnectionString"
        // entry or a failed decryption propagates without the error log below.
        string sourceDatabase = EncryptionManager.DecryptString(input.PeerProperties["DatabaseConnectionString"], _configuration.PropertiesApiEncryptionKey);
        string destinationDatabase = _configuration.DatabaseConnectionString;
        
        try
        {
            using var scope = _serviceProvider.CreateScope();

            // The context is built from the source connection string, not from the destination
            // one.
            var db = scope.ServiceProvider.GetRequiredService<IConnectionStringDatabaseContextProvider>().GetDbContext(sourceDatabase);
            var databaseReplicator = scope.ServiceProvider.GetRequiredService<ISqlDatabaseReplicator>();
            await databaseReplicator.MoveAsync(
                sourceDatabase,
                destinationDatabase,
                input.MigrationCorrelationId,
                input.PartitionId,
                _configuration.BatchSize,
                db,
                _configuration.ExcludedTables,
                _configuration.ExcludedColumns,
                _configuration.PartitionIdColumns,
                CancellationTokenProvider.Current
            );
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2} with BatchSize={3}", nameof(DataMoveOnDestinationActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii(), _configuration.BatchSize.AsNotPii());

            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2} with BatchSize={3}", nameof(DataMoveOnDestinationActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii(), _configuration.BatchSize.AsNotPii());

        return "ok";
    }
}
