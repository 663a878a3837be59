using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.BackgroundTasks.Services;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.Schedules.Cron;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.Core.Services;
using UiPath.Scheduler.Core.TaskFlows;
using UiPath.Scheduler.Core.TaskFlows.Extensions;
using UiPath.Scheduler.Core.TaskFlows.Model;
using UiPath.Scheduler.Core.TaskFlows.Services;
using UiPath.Scheduler.Core.Transactions;
using Xunit;

namespace Enterprise.Tests.P344;

public class ReportArgs
{
    public string Name { get; set; }
}

[BackgroundTaskHandler("P344.Report")]
public class ReportHandler : IBackgroundTaskHandler<ReportArgs>
{
    public List<string> Reports { get; } = new();
    public Exception Failure { get; set; }

    public Task<BackgroundTaskResult> ExecuteAsync(ReportArgs args, IBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
    {
        if (Failure != null)
        {
            throw Failure;
        }
        Reports.Add(args.Name);
        return Task.FromResult(BackgroundTaskResult.Success(args.Name.Length));
    }
}

[BackgroundTaskHandler("P344.Publish")]
public class PublishHandler : IBackgroundTaskHandler<ReportArgs>
{
    public Task<BackgroundTaskResult> ExecuteAsync(ReportArgs args, IBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default) =>
        Task.FromResult(BackgroundTaskResult.Ok);
}

public class CountingService : BaseRunnableService
{
    public int Runs { get; private set; }

    protected override Task OnExecuteAsync(CancellationToken ct)
    {
        Runs++;
        return Task.CompletedTask;
    }
}

/// <summary>
/// Runs posted continuations at once, so a service's body and cleanup end before its start returns.
/// </summary>
public class InlineSynchronizationContext : SynchronizationContext
{
    public override void Post(SendOrPostCallback d, object state) => d(state);
}

public class SchedulerCoreTests
{
    private readonly BackgroundTaskQueueConfig _config = new() { QueueName = "P344", TaskDataEnabled = true, TaskFlowsEnabled = true };
    private readonly InMemoryQueueStore _queueStore;
    private readonly ReportHandler _report = new();
    private readonly BackgroundTaskServices _services;
    private readonly BackgroundTaskService<BackgroundTaskInfo> _taskService;

    public SchedulerCoreTests()
    {
        _queueStore = new InMemoryQueueStore(_config);
        var unitOfWorkProvider = new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy());
        _services = new BackgroundTaskServices(
            new TestHandlerFactory().Add(_report).Add(new PublishHandler()),
            unitOfWorkProvider,
            unitOfWorkExecutionStrategy: new DefaultUnitOfWorkExecutionStrategy(unitOfWorkProvider));
        var runner = new BackgroundTaskRunnerService<BackgroundTaskInfo>(_queueStore, _services);
        _taskService = new BackgroundTaskService<BackgroundTaskInfo>(_config, _queueStore, runner, _services);
    }

    /// <summary>
    /// The cron schedule fires at its next time, the task it queues runs its handler, and the
    /// store records the outcome: success, or a fault that is retried after the queue's retry delay.
    /// </summary>
    [Fact]
    public async Task ScheduledTaskFiresRunsItsHandlerAndRecordsItsOutcome()
    {
        var schedule = new ScheduleInfo { Id = Guid.NewGuid(), StartTime = new DateTime(2030, 1, 1, 8, 3, 0, DateTimeKind.Utc) };
        var fire = await new CronScheduler().GetNextExecutionOptionsAsync(schedule,
            new CronScheduleConfig { CronExpression = "0 0/15 * * * ?" }, new ScheduleArgs(_config));

        Assert.Equal(schedule.Id, fire.ScheduleId);
        Assert.Equal(new DateTime(2030, 1, 1, 8, 15, 0, DateTimeKind.Utc), fire.ScheduledTime);

        var task = await _taskService.EnqueueAsync<ReportHandler>(new ReportArgs { Name = "daily" }, fire.AsLocked(_config.ServiceInstanceID));
        Assert.True(task.IsScheduledTask());

        var result = await _taskService.ExecuteAsync(task);

        Assert.True(result.IsCompletedSuccessfully);
        Assert.Equal(5, result.Value);
        Assert.Equal(new[] { "daily" }, _report.Reports);
        Assert.Equal(BackgroundTaskStatus.Successful, _queueStore.Tasks.Single().Status);

        _report.Failure = new InvalidOperationException("report source is down");
        var failing = await _taskService.EnqueueAsync<ReportHandler>(new ReportArgs { Name = "weekly" }, new BackgroundTaskOptions().AsLocked(_config.ServiceInstanceID));
        var failed = await _taskService.ExecuteAsync(failing);

        Assert.Equal(TaskResultStatus.Faulted, failed.Status);
        Assert.Same(_report.Failure, failed.Exception);
        Assert.Equal((failing.Id, false, true, _config.RetryOffset), _queueStore.Faults.Single());
        Assert.Equal(BackgroundTaskStatus.Ready, _queueStore.Tasks.Single(t => t.Id == failing.Id).Status);
    }

    /// <summary>
    /// A run that ends past the misfire threshold of a cron's last occurrence gets no next run,
    /// and the schedule ends instead of the rescheduling failing.
    /// </summary>
    [Fact]
    public async Task MissedLastCronOccurrenceGivesNoNextRun()
    {
        var ended = new BackgroundTaskExecutionContext(new BackgroundTaskInfo { ScheduledTime = new DateTime(2019, 6, 1, 0, 0, 0, DateTimeKind.Utc) }, _queueStore);

        var next = await new CronScheduler().GetNextExecutionOptionsAsync(new ScheduleInfo { Id = Guid.NewGuid() },
            new CronScheduleConfig { CronExpression = "0 0 12 1 1 ? 2020", MisfireTresholdSeconds = 60 }, new ScheduleArgs(ended));

        Assert.Null(next);
    }

    /// <summary>
    /// A handler name that no factory knows fails the task at once, without a retry.
    /// </summary>
    [Fact]
    public async Task TaskOfAnUnknownHandlerFailsWithoutRetry()
    {
        var task = await _taskService.EnqueueAsync("P344.Missing", "{}", new BackgroundTaskOptions().AsLocked(_config.ServiceInstanceID));

        var result = await _taskService.ExecuteAsync(task);

        Assert.Equal(TaskResultStatus.Faulted, result.Status);
        Assert.False(_queueStore.Faults.Single().ShouldRetry);
    }

    /// <summary>
    /// A flow of two steps is stored as the flow and its tasks; the second step waits on the first
    /// through an awaiter, and starting the flow queues the first step.
    /// </summary>
    [Fact]
    public async Task TwoStepFlowIsStoredAndStartsWithItsFirstStep()
    {
        var dataStore = new InMemoryTaskDataStore();
        var awaiterStore = new InMemoryAwaiterStore();
        var awaiterService = new BackgroundTaskAwaiterService<BackgroundTaskInfo, AwaiterInfo<Guid?>>(_taskService, awaiterStore, dataStore, _queueStore, _services);
        var flowService = new BackgroundTaskFlowService<BackgroundTaskInfo, TaskDataInfo<Guid?>, AwaiterInfo<Guid?>>(awaiterService, dataStore, _taskService, _services);

        var flowId = await flowService.StartFlow(flow => flow
                .Run<ReportHandler>(new ReportArgs { Name = "collect" })
                .ContinueMany(step => step.ContinueWith<PublishHandler>(new ReportArgs { Name = "publish" }, ContinuationOptions.OnSuccess)))
            .ScheduleAsync();

        var steps = dataStore.Rows.Values.Where(r => r.TaskType == TaskItemType.Task).ToDictionary(r => r.Name, r => r.Id);
        Assert.Equal(TaskItemType.TaskFlow, dataStore.Rows[flowId].TaskType);
        Assert.Equal(new[] { "P344.Publish", "P344.Report" }, steps.Keys.OrderBy(n => n));
        Assert.All(dataStore.Rows.Values, r => Assert.Equal(flowId, r.TaskFlowId));

        var continuation = awaiterStore.Awaiters.Single(a => a.AwaiterType == AwaiterType.Task);
        Assert.Equal(steps["P344.Report"], continuation.AwaitedId);
        Assert.Equal(steps["P344.Publish"], continuation.ContinuationTaskId);
        Assert.Equal((AwaiterStatus.Pending, ContinuationOptions.OnSuccess), (continuation.Status, continuation.ContinuationOptions));

        var firstStep = _queueStore.Tasks.Single();
        Assert.Equal(("P344.Report", steps["P344.Report"], flowId), (firstStep.HandlerType, firstStep.UniqueId, firstStep.TaskFlowId.Value));
        Assert.Equal(AwaiterStatus.Completed, awaiterStore.Awaiters.Single(a => a.AwaiterType == AwaiterType.FlowInitializer).Status);
    }

    /// <summary>
    /// A service whose body ends before its start returns is not left running, so it can be
    /// started again.
    /// </summary>
    [Fact]
    public void ServiceWhoseBodyEndsAtOnceCanBeStartedAgain()
    {
        var service = new CountingService();
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new InlineSynchronizationContext());
        try
        {
            service.StartAsync().Wait();
            service.StartAsync().Wait();
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }

        Assert.False(service.IsRunning);
        Assert.Equal(2, service.Runs);
    }

    /// <summary>
    /// The unit of work that the execution strategy makes has the isolation level of the options
    /// it was given.
    /// </summary>
    [Fact]
    public async Task UnitOfWorkTakesTheIsolationLevelOfItsOptions()
    {
        var strategy = new DefaultUnitOfWorkExecutionStrategy(new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy()));

        var level = await strategy.ExecuteWithUowAsync(uow => Task.FromResult(uow.Options.IsolationLevel),
            new UnitOfWorkOptions { IsolationLevel = System.Transactions.IsolationLevel.Serializable });

        Assert.Equal(System.Transactions.IsolationLevel.Serializable, level);
    }
}
