/*
 * Seeds the daily business telemetry chain at startup by enqueuing a first task when none exists
 * for a fixed correlation id. The check and the enqueue run inside one transaction while a
 * telemetry synchronizer lock is held, so instances starting together don't each create a task.
 * After the first run, the task interceptor enqueues each following day's task with the same
 * correlation id. That keeps the count above zero and stops this initializer from adding another.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry.Scheduler;

public class BusinessTelemetryTasksInitializer : IBackgroundTaskInitializer
{
    /// <summary>
    /// Shared by every task in the chain; the interceptor copies it onto each follow-up task.
    /// </summary>
    private static readonly Guid TelemetryTaskCorrelationId = new("40D30922-5273-4CD4-835D-7574DD95F8B1");
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;
    private readonly IBackgroundTaskService<CoreBackgroundTask> _taskService;
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly ILogger<BusinessTelemetryTasksInitializer> _logger;
    private readonly IOptions<TmhTelemetryConfiguration> _configuration;
    public BusinessTelemetryTasksInitializer(IUnitOfWorkProvider unitOfWorkProvider,
        IBackgroundTaskService<CoreBackgroundTask> taskService,
        ISynchronizerFactory synchronizerFactory,
        ILogger<BusinessTelemetryTasksInitializer> logger,
        IOptions<TmhTelemetryConfiguration> configuration)
    {
        _unitOfWorkProvider = unitOfWorkProvider;
        _taskService = taskService;
        _synchronizerFactory = synchronizerFactory;
        _logger = logger;
        _configuration = configuration;
    }

    public async Task InitializeAsync(CancellationToken ct)
    {
        var lockInstance = "FeatureTelemetryTaskInitializer_c28b7fa9-cd36-4430-b432-26158600c6a4";

        await _unitOfWorkProvider.ExecuteInTransactionAsync(async _ct =>
        {
            // The await using keeps the lock until SetupBusinessTelemetryTask finishes and
            // releases it when the lambda ends; 30 seconds is passed as the synchronizer's time
            // span.
            await using var testSynchronizer = await _synchronizerFactory.Create(SynchronizerSchema.Telemetry, TimeSpan.FromSeconds(30), lockInstance, _ct);

            await SetupBusinessTelemetryTask(_ct);
        }, ct);
    }

    public Task StopAsync(CancellationToken ct) => Task.CompletedTask;

    private async Task SetupBusinessTelemetryTask(CancellationToken _ct)
    {
        // make sure there is only one per every day
        var testSetData = await _taskService.GetTaskCountByCorrelationIdAsync(TelemetryTaskCorrelationId, _ct);

        if (testSetData.HasNoTasks())
        {
            // Example: started at 15:00 UTC on day D, now is D at 00:00, and the task is scheduled
            // for the midnight that starts D+1, with MetricsDate also D+1.
            var now = DateTime.UtcNow.Date;
            var nextDay = now.AddDays(1);
            // MaxRetries 0 means a failed run is not retried; the interceptor carries the
            // 15-minute timeout and the retry count into later tasks.
            await _taskService.EnqueueAsync<BusinessTelemetryBackgroundTaskHandler>(new BusinessTelemetryBackgroundTaskArgs { MetricsDate = nextDay },
                new BackgroundTaskOptions { ScheduledTime = nextDay, CorrelationId = TelemetryTaskCorrelationId, MaxRetries = 0, Timeout = TimeSpan.FromMinutes(15) }, _ct);
        }
    }
}
