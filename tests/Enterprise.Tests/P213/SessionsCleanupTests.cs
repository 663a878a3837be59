using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.UserManagement.Services.Schedulers;
using Xunit;

namespace Enterprise.Tests.P213;

/// <summary>
/// The sessions cleanup: the handler deletes what the retention period leaves behind, the
/// initializer queues the first run and the interceptor the next one. (The delete statement itself
/// is T-SQL and needs SQL Server.)
/// </summary>
public class SessionsCleanupTests
{
    private static readonly IOptions<UserSessionsCleanupConfigs> Configs =
        Options.Create(new UserSessionsCleanupConfigs { RetentionPeriod = 10, DeleteBatchSize = 50, ScheduleInterval = 600 });

    [Fact]
    public async Task Cleanup_deletes_the_sessions_older_than_the_retention_period_in_batches()
    {
        var sessions = new Sessions();
        var handler = new UserSessionsCleanupBackgroundTaskHandler(sessions, Configs, NullLogger<UserSessionsCleanupBackgroundTaskHandler>.Instance);

        var result = await handler.ExecuteAsync(new UserSessionsCleanupBackgroundTaskArgs(), new CoreBackgroundTask());

        Assert.Same(BackgroundTaskResult.Ok, result);
        Assert.Equal(50, sessions.BatchSize);
        Assert.InRange(sessions.Expiration, DateTime.UtcNow.AddDays(-10).AddMinutes(-1), DateTime.UtcNow.AddDays(-10));
    }

    [Fact]
    public async Task First_run_is_queued_once_and_only_when_enabled()
    {
        var tasks = TaskService.Create();
        var initializer = new UserSessionsCleanupTasksInitializer(tasks, new SemaphoreSlimSynchronizerFactory(), Configs);

        await initializer.InitializeAsync(default);
        // The queue stores the handler's registered name, the one that the interceptor looks for.
        Assert.Equal(UserSessionsCleanupBackgroundTaskHandler.HandlerName, BackgroundTaskHandlerTypeInfo.CheckArguments(
            typeof(UserSessionsCleanupBackgroundTaskHandler), "tmcore", new UserSessionsCleanupBackgroundTaskArgs(), typeof(CoreBackgroundTask)).Name);
        var (handler, options) = Assert.Single(((TaskService)(object)tasks).Queued);
        Assert.Equal(nameof(UserSessionsCleanupBackgroundTaskHandler), handler);
        Assert.Equal(UserSessionsCleanupTasksInitializer.CleanupTaskCorrelationId, options.CorrelationId);
        Assert.InRange(options.ScheduledTime.Value, DateTime.UtcNow.AddSeconds(590), DateTime.UtcNow.AddSeconds(600));

        ((TaskService)(object)tasks).Pending = 1;
        await initializer.InitializeAsync(default);
        await new UserSessionsCleanupTasksInitializer(tasks, new SemaphoreSlimSynchronizerFactory(), Options.Create(new UserSessionsCleanupConfigs { Enabled = false })).InitializeAsync(default);
        Assert.Single(((TaskService)(object)tasks).Queued);
    }

    [Fact]
    public async Task A_finished_run_queues_the_next_one_an_interval_later()
    {
        var tasks = TaskService.Create();
        var interceptor = new UserSessionsCleanupTasksInterceptor(tasks, Configs);
        var correlation = Guid.NewGuid();
        var info = new CoreBackgroundTask { HandlerType = UserSessionsCleanupBackgroundTaskHandler.HandlerName, CorrelationId = correlation, MaxRetries = 2, TimeoutSeconds = 30 };
        var context = new BackgroundTaskExecutionContext(info, null) { Arguments = new UserSessionsCleanupBackgroundTaskArgs() };

        await interceptor.HandleTaskCompletedAsync(context);
        Assert.Empty(((TaskService)(object)tasks).Queued);

        context.SetResult(BackgroundTaskResult.Faulted(new TimeoutException(), shouldRetry: false));
        await interceptor.HandleTaskCompletedAsync(context);
        var (_, options) = Assert.Single(((TaskService)(object)tasks).Queued);
        Assert.Equal((correlation, 2, TimeSpan.FromSeconds(30)), (options.CorrelationId.Value, options.MaxRetries.Value, options.Timeout.Value));
        Assert.InRange(options.ScheduledTime.Value, DateTime.UtcNow.AddSeconds(590), DateTime.UtcNow.AddSeconds(600));
    }

    private sealed class Sessions : IUserSessionService
    {
        public DateTime Expiration;
        public int BatchSize;

        public ValueTask<(int, int)> DeleteExpiredSessions(DateTime expiration, int batchSize, CancellationToken ct)
        {
            (Expiration, BatchSize) = (expiration, batchSize);
            return ValueTask.FromResult((1, 3));
        }

        public Task<Guid> CreateOrUpdateSession(CreateUserSession cmd) => throw new NotSupportedException();
        public Task StoreTokens(UpdateSessionTokens cmd) => throw new NotSupportedException();
        public Task<UserSessionDto> GetById(Guid sessionId, bool throwNotFound = true) => throw new NotSupportedException();
        public Task DeleteById(Guid sessionId) => throw new NotSupportedException();
    }

    /// <summary>
    /// The core task queue as far as the cleanup uses it: tasks queued, and a count of the pending ones.
    /// </summary>
    public class TaskService : DispatchProxy
    {
        public List<(string Handler, BackgroundTaskOptions Options)> Queued { get; } = new();
        public int Pending;

        public static IBackgroundTaskService<CoreBackgroundTask> Create() => DispatchProxy.Create<IBackgroundTaskService<CoreBackgroundTask>, TaskService>();

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            switch (targetMethod.Name)
            {
                case "EnqueueAsync":
                    Queued.Add((targetMethod.GetGenericArguments()[0].Name, (BackgroundTaskOptions)args[1]));
                    return Task.FromResult<IBackgroundTaskInfo>(new CoreBackgroundTask());
                case "GetTaskCountByCorrelationIdAsync":
                    return Task.FromResult(new BackgroundTaskCount { ReadyCount = Pending });
                default:
                    throw new NotSupportedException(targetMethod.Name);
            }
        }
    }
}
