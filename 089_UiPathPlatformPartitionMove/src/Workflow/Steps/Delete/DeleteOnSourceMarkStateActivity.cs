/*
 * Records through the partition state repository that a partition is now in state "Deleted". It is
 * the step between the source cleanup and the success callback. The repository is resolved from a
 * new DI scope per run, so it and its dependencies are disposed when the write returns. Errors are
 * logged with the partition and correlation ids and rethrown, so the orchestration skips the
 * callback and sends its fail-fast report.
 */
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.PartitionState;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Delete;

public class DeleteOnSourceMarkStateActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<DeleteOnSourceMarkStateActivity> _logger;
    private readonly TelemetryClient _telemetry;
    private readonly IServiceProvider _serviceProvider;

    public DeleteOnSourceMarkStateActivity(IUiPathLogger<DeleteOnSourceMarkStateActivity> logger, TelemetryClient telemetry, IServiceProvider serviceProvider)
    {
        _logger = logger;
        _telemetry = telemetry;
        _serviceProvider = serviceProvider;
    }

    protected override string Execute(TaskContext context, BaseArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, BaseArgs input)
    {
        using var _ = _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(nameof(DeleteOnSourceMarkStateActivity), input.TracingOperationId, input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DeleteOnSourceMarkStateActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());
        try
        {
            using var scope = _serviceProvider.CreateScope();
            // The state is set for the partition id alone; the correlation id appears only in the
            // logs.
            var partitionState = scope.ServiceProvider.GetRequiredService<IPartitionStateRepository>();

            // CancellationToken.None means this write cannot be cancelled, unlike the cleanup and
            // copy steps, which take CancellationTokenProvider.Current.
            await partitionState.MarkStateAsync(input.PartitionId, "Deleted", CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DeleteOnSourceMarkStateActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());

            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DeleteOnSourceMarkStateActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
