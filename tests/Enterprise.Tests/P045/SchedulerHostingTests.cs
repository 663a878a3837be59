using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.Scheduler.AspNetCore;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.DataAccess;
using UiPath.Scheduler.Core.DataAccess.SqlServer;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.Schedules.Cron;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.Core.Transactions;
using Xunit;

namespace Enterprise.Tests.P045;

public class GreetingArgs
{
    public string Name { get; set; }
}

public class GreetingLog
{
    public ConcurrentQueue<(string Name, TaskScopeMarker Scope)> Runs { get; } = new();
    public ConcurrentQueue<long> CompletedTaskIds { get; } = new();
}

public class TaskScopeMarker
{
}

[BackgroundTaskHandler("P045.Greet.{0}")]
public class GreetingHandler : IBackgroundTaskHandler<GreetingArgs>
{
    private readonly GreetingLog _log;
    private readonly TaskScopeMarker _scope;

    public GreetingHandler(GreetingLog log, TaskScopeMarker scope)
    {
        _log = log;
        _scope = scope;
    }

    public Task<BackgroundTaskResult> ExecuteAsync(GreetingArgs args, IBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
    {
        _log.Runs.Enqueue((args.Name, _scope));
        return Task.FromResult(BackgroundTaskResult.Ok);
    }
}

public class CompletionRecorder : IBackgroundTaskInterceptor<BackgroundTaskInfo>
{
    private readonly GreetingLog _log;

    public CompletionRecorder(GreetingLog log) => _log = log;

    public int OrderNo => 1;

    public Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        _log.CompletedTaskIds.Enqueue(executionContext.TaskInfo.Id);
        return Task.CompletedTask;
    }
}

[BackgroundTaskHandler("P045.Untyped")]
public class UntypedHandler : IBackgroundTaskHandler
{
}

public class SchedulerHostingTests
{
    private const string Queue = "P045";

    private static IHost BuildHost(Action<IBackgroundTaskServiceBuilder<BackgroundTaskInfo>> configureQueue, bool isProcessor = true) =>
        new HostBuilder().ConfigureServices(services =>
        {
            services.AddSingleton<GreetingLog>();
            services.AddScoped<TaskScopeMarker>();
            services.AddScheduler(scheduler => scheduler
                .AddUnitOfWorkProvider(_ => new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy()))
                .AddTaskService<BackgroundTaskInfo>(queue =>
                {
                    queue.Configure(config =>
                    {
                        config.QueueName = Queue;
                        config.IsProcessor = isProcessor;
                        config.AcquireForExecutionInterval = TimeSpan.FromMilliseconds(100);
                    });
                    // The builder offers SQL Server stores only; an in-memory store is registered in their place.
                    queue.Services.AddSingleton<IBackgroundTaskQueueStore<BackgroundTaskInfo>>(_ => new InMemoryHostQueueStore(queue.QueueConfig));
                    configureQueue?.Invoke(queue);
                })
                .AddTaskHandler<GreetingHandler>(Queue)
                .AddScheduler<CronScheduler>());
        }).Build();

    private static async Task WaitUntil(Func<bool> condition)
    {
        for (var deadline = DateTime.UtcNow.AddSeconds(10); !condition(); await Task.Delay(20))
        {
            Assert.True(DateTime.UtcNow < deadline, "timed out waiting for the hosted scheduler");
        }
    }

    /// <summary>
    /// The host starts the queue; a task queued through the registered service is acquired, its
    /// handler (found by its name and queue) runs in a task scope of its own, the registered
    /// interceptor sees it complete, and the store records it as successful.
    /// </summary>
    [Fact]
    public async Task HostedQueueRunsQueuedTasksThroughTheirRegisteredHandler()
    {
        using var host = BuildHost(queue => queue.AddTaskInterceptor<CompletionRecorder>());
        await host.StartAsync();
        var taskService = host.Services.GetRequiredService<IBackgroundTaskService<BackgroundTaskInfo>>();
        var store = (InMemoryHostQueueStore)host.Services.GetRequiredService<IBackgroundTaskQueueStore<BackgroundTaskInfo>>();
        var log = host.Services.GetRequiredService<GreetingLog>();

        var first = await taskService.EnqueueAsync<GreetingHandler>(new GreetingArgs { Name = "Ada" });
        var second = await taskService.EnqueueAsync<GreetingHandler>(new GreetingArgs { Name = "Grace" });
        await WaitUntil(() => log.CompletedTaskIds.Count == 2);
        await host.StopAsync();

        Assert.Equal("P045.Greet.P045", first.HandlerType);
        Assert.Equal(new[] { "Ada", "Grace" }, log.Runs.Select(r => r.Name).OrderBy(n => n));
        Assert.NotSame(log.Runs.First().Scope, log.Runs.Last().Scope);
        Assert.Equal(new[] { first.Id, second.Id }, log.CompletedTaskIds.OrderBy(id => id));
        Assert.All(store.Tasks, t => Assert.Equal(BackgroundTaskStatus.Successful, t.Status));
        Assert.Same(taskService, host.Services.GetServices<IBackgroundTaskService>().Single());
    }

    /// <summary>
    /// A cron schedule created through the registered schedule service queues its first run; each
    /// run, once done, queues the next one through the schedule's interceptor and the registered
    /// cron scheduler, and disabling the schedule drops its pending run.
    /// </summary>
    [Fact]
    public async Task HostedScheduleQueuesItsNextRunAfterEachRun()
    {
        var scheduleStore = new InMemoryHostScheduleStore();
        using var host = BuildHost(queue => queue.AddSchedule<ScheduleInfo>(schedule =>
            schedule.Services.AddSingleton<IBackgroundTaskScheduleStore<ScheduleInfo>>(scheduleStore)));
        await host.StartAsync();
        var scheduleService = host.Services.GetRequiredService<IBackgroundTaskScheduleService<BackgroundTaskInfo, ScheduleInfo>>();
        var store = (InMemoryHostQueueStore)host.Services.GetRequiredService<IBackgroundTaskQueueStore<BackgroundTaskInfo>>();
        var log = host.Services.GetRequiredService<GreetingLog>();

        var schedule = await scheduleService.CreateAsync<GreetingHandler>(new GreetingArgs { Name = "tick" },
            new CronScheduleOptions { Configuration = new CronScheduleConfig { CronExpression = "* * * * * ?" } });
        await WaitUntil(() => log.Runs.Count >= 2 && store.Tasks.Any(t => t.Status == BackgroundTaskStatus.Ready));
        Assert.True(await scheduleService.SetEnabledAsync(schedule.Id, false));
        await host.StopAsync();

        Assert.All(log.Runs, r => Assert.Equal("tick", r.Name));
        Assert.All(store.Tasks, t => Assert.Equal(schedule.Id, t.ScheduleId));
        Assert.DoesNotContain(store.Tasks, t => t.Status == BackgroundTaskStatus.Ready);
        Assert.False((await scheduleStore.GetAsync(schedule.Id)).Enabled);
    }

    /// <summary>
    /// The SQL Server stores are built over the queue's config (even one set after the store) and
    /// the given table objects; nothing connects until a query runs, which needs SQL Server.
    /// </summary>
    [Fact]
    public void SqlServerStoresAreBuiltOverTheQueueConfigAndTheirTables()
    {
        var services = new ServiceCollection();
        services.AddScheduler(scheduler => scheduler
            .AddUnitOfWorkProvider(_ => new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy()))
            .AddTaskService<BackgroundTaskInfo>(queue => queue
                .UseSqlServerStore(new SqlObject("BackgroundTasks", "p045"), "Server=127.0.0.1;Database=Scheduler")
                .Configure(config => config.QueueName = Queue)
                .AddSchedule<ScheduleInfo>(schedule => schedule.UseSqlServerStore(new SqlObject("Schedules", "p045"), "Server=127.0.0.1;Database=Scheduler")))
            .AddTaskHandler<GreetingHandler>(Queue));
        using var provider = services.BuildServiceProvider();

        var queueStore = Assert.IsType<SqlBackgroundTaskQueueStore<BackgroundTaskInfo>>(provider.GetRequiredService<IBackgroundTaskQueueStore<BackgroundTaskInfo>>());
        var scheduleStore = Assert.IsType<SqlBackgroundTaskScheduleStore<ScheduleInfo>>(provider.GetRequiredService<IBackgroundTaskScheduleStore<ScheduleInfo>>());

        Assert.Equal(Queue, queueStore.QueueConfig.QueueName);
        Assert.Equal("BackgroundTasks", queueStore.QueueStoreObject.TableName);
        Assert.Equal("Schedules", scheduleStore.ScheduleStoreObject.TableName);
        Assert.NotNull(provider.GetRequiredService<IBackgroundTaskScheduleService<BackgroundTaskInfo, ScheduleInfo>>());
    }

    /// <summary>
    /// A queue that is not a processor gets no runner: it still queues tasks, and nothing runs them.
    /// </summary>
    [Fact]
    public async Task NonProcessorQueueQueuesWithoutARunner()
    {
        using var host = BuildHost(null, isProcessor: false);
        await host.StartAsync();
        var taskService = host.Services.GetRequiredService<IBackgroundTaskService<BackgroundTaskInfo>>();

        var task = await taskService.EnqueueAsync<GreetingHandler>(new GreetingArgs { Name = "Ada" });
        await host.StopAsync();

        Assert.Null(host.Services.GetService<IBackgroundTaskRunnerService<BackgroundTaskInfo>>());
        Assert.Equal(BackgroundTaskStatus.Ready, ((InMemoryHostQueueStore)host.Services.GetRequiredService<IBackgroundTaskQueueStore<BackgroundTaskInfo>>()).Tasks.Single(t => t.Id == task.Id).Status);
        await Assert.ThrowsAsync<NotSupportedException>(() => taskService.ExecuteAsync(task));
    }

    /// <summary>
    /// The handler and scheduler factories refuse names that were never registered, or answer null
    /// when asked not to throw; a handler without a typed execute is refused at registration.
    /// </summary>
    [Fact]
    public void FactoriesRefuseUnregisteredNamesAndRegistrationRefusesUntypedHandlers()
    {
        using var host = BuildHost(null);
        var handlers = host.Services.GetRequiredService<IBackgroundTaskHandlerFactory>();
        var schedulers = host.Services.GetRequiredService<ISchedulerFactory>();

        Assert.IsType<DefaultBackgroundTaskHandlerFactory>(handlers);
        Assert.Equal(typeof(GreetingHandler), handlers.GetHandlerRegisteredType(new ComponentResolutionArgs("P045.Greet.P045", null)));
        Assert.Throws<NotSupportedException>(() => handlers.Create(new ComponentResolutionArgs("P045.Greet.Other", null)));
        Assert.Null(handlers.GetHandlerRegisteredType(new ComponentResolutionArgs("P045.Greet.Other", null), throwNotRegistered: false));
        Assert.IsType<CronScheduler>(schedulers.Create(CronScheduleOptions.SchedulerWellKnownName));
        Assert.Throws<NotSupportedException>(() => schedulers.Create("Hourly"));
        Assert.Null(schedulers.GetSchedulerType("Hourly", throwNotRegistered: false));

        var services = new ServiceCollection();
        Assert.Throws<InvalidOperationException>(() => services.AddScheduler(scheduler => scheduler.AddTaskHandler<UntypedHandler>()));
    }
}
