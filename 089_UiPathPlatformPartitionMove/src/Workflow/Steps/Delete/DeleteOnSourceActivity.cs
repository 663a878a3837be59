/*
 * Removes one partition's rows from this side's database as a durable task step, after its data
 * has been moved elsewhere. The connection string, excluded tables and partition id columns all
 * come from configuration. The input supplies only the partition and correlation ids, not database
 * details. A new DI scope per run supplies the database context and the cleaner that does the
 * deletion. Any failure is logged and rethrown for the orchestration to handle.
 */
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.Sql.Interface;
using UiPath.Platform.Partition.Move.Workflow.Utils;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Delete;

public class DeleteOnSourceActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<DeleteOnSourceActivity> _logger;
    private readonly DeleteOnSourceConfiguration _configuration;
    private readonly TelemetryClient _telemetry;
    /// <summary>
    /// Used to open a new scope per run so the scoped database context and cleaner are disposed
    /// when the cleanup ends.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    public DeleteOnSourceActivity(IUiPathLogger<DeleteOnSourceActivity> logger, IOptions<DeleteOnSourceConfiguration> options, TelemetryClient telemetry, IServiceProvider serviceProvider)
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
        // The telemetry operation ends when the method exits, whether the cleanup succeeds or
        // throws.
        using var _ = _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(nameof(DeleteOnSourceActivity), input.TracingOperationId, input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DeleteOnSourceActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());

        // Unlike the data move, the configured connection string here is the source database, the
        // one being cleaned.
        string sourceDatabase = _configuration.DatabaseConnectionString;

        try
        {
            using var scope = _serviceProvider.CreateScope();
            // The context is built from the same connection string the cleaner receives.
            var db = scope.ServiceProvider.GetRequiredService<IConnectionStringDatabaseContextProvider>()
                          .GetDbContext(sourceDatabase);

            var databaseCleaner = scope.ServiceProvider.GetRequiredService<ISqlDatabaseCleaner>();
            await databaseCleaner.CleanAsync(
                sourceDatabase,
                input.MigrationCorrelationId,
                input.PartitionId,
                db,
                _configuration.ExcludedTables,
                _configuration.PartitionIdColumns,
                CancellationTokenProvider.Current
            );
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DeleteOnSourceActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());

            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DeleteOnSourceActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
