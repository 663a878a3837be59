/*
 * Runs the scheduled business telemetry task under the handler name "BusinessTelemetry", which the
 * completion interceptor matches on to schedule the next day. When business telemetry is switched
 * off in configuration, the task completes as Ok without querying anything. Otherwise it gathers
 * metrics for the day in its arguments.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry.Scheduler;

[BackgroundTaskHandler(HandlerName)]
public sealed class BusinessTelemetryBackgroundTaskHandler : IBackgroundTaskHandler<BusinessTelemetryBackgroundTaskArgs, CoreBackgroundTask>
{
    public const string HandlerName = "BusinessTelemetry";
    private readonly IBusinessMetricsGatherer _telemetryGatherer;
    private readonly IOptions<TmhTelemetryConfiguration> _configuration;
    public BusinessTelemetryBackgroundTaskHandler(IBusinessMetricsGatherer telemetryGatherer, IOptions<TmhTelemetryConfiguration> configuration)
    {
        _telemetryGatherer = telemetryGatherer;
        _configuration = configuration;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(BusinessTelemetryBackgroundTaskArgs args, CoreBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        if (!_configuration.Value.BusinessTelemetryEnabled) return BackgroundTaskResult.Ok;

        // Per-definition query errors are logged inside the gatherer rather than thrown, so they
        // still end in Ok.
        await _telemetryGatherer.GatherMetricsAsync(args.MetricsDate);
        return BackgroundTaskResult.Ok;
    }

}
