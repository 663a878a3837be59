/*
 * Second step of the rollback. It clears the stored partition state for the input's PartitionId
 * through IPartitionStateRepository. The repository is resolved from a new DI scope on each
 * execution and is disposed with it. Apart from PartitionId, the input fields are used only for
 * logging and for linking the request telemetry operation to the caller's trace. Errors are logged
 * and rethrown, and success returns "ok".
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.PartitionState;
using static UiPath.Platform.Logging.Abstractions.LoggerExtensions;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Rollback;

public class RollbackOnDestinationCleanStateActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<RollbackOnDestinationCleanStateActivity> _logger;
    private readonly TelemetryClient _telemetry;
    private readonly IServiceProvider _serviceProvider;

    public RollbackOnDestinationCleanStateActivity(IUiPathLogger<RollbackOnDestinationCleanStateActivity> logger,
        TelemetryClient telemetry,
        IServiceProvider serviceProvider)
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
        using var operation = _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(nameof(RollbackOnDestinationCleanStateActivity), input.TracingOperationId, input.TracingParentOperationId);
        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            "RollbackOnDestinationCleanStateActivity".AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());
        
        try
        {
            // The using statement has no braces, so the scope covers only the awaited call and is
            // disposed after it finishes. No cancellation token is passed here, unlike the data
            // cleanup, which reads CancellationTokenProvider.Current.
            using (var scope = _serviceProvider.CreateScope())
                await scope.ServiceProvider.GetRequiredService<IPartitionStateRepository>().CleanStateAsync(input.PartitionId, default);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
                "RollbackOnDestinationCleanStateActivity".AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii());
            // The rethrow stops the orchestration before the service-specific and success-callback
            // steps run.
            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            "RollbackOnDestinationCleanStateActivity".AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
