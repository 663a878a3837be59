using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.TaskFlows;
using UiPath.Scheduler.Core.TaskFlows.Model;

namespace Enterprise.Tests.P344;

// Test helpers: the core's only stores speak T-SQL to SQL Server, so these keep the rows in memory
// and record the state changes that the core asks for.

internal sealed class InMemoryQueueStore : InMemoryQueueStore<BackgroundTaskInfo>
{
    public InMemoryQueueStore(IBackgroundTaskQueueConfig queueConfig) : base(queueConfig)
    {
    }
}

internal class InMemoryQueueStore<T> : IBackgroundTaskQueueStore<T> where T : BackgroundTaskInfo<Guid?, Guid?>
{
    private long _nextId;

    public InMemoryQueueStore(IBackgroundTaskQueueConfig queueConfig) => QueueConfig = queueConfig;

    public IBackgroundTaskQueueConfig QueueConfig { get; }
    public List<T> Tasks { get; } = new();
    public List<(long TaskId, bool IsTimeout, bool ShouldRetry, TimeSpan RetryAfter)> Faults { get; } = new();

    public Task<long> EnqueueAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
    {
        var row = (T)task;
        row.Id = ++_nextId;
        Tasks.Add(row);
        return Task.FromResult(row.Id);
    }

    public Task<bool> SetRunningAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => Move(task, BackgroundTaskStatus.Acquired, BackgroundTaskStatus.Running);

    public Task<bool> SetSuccessfulAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => Move(task, BackgroundTaskStatus.Running, BackgroundTaskStatus.Successful);

    public Task<bool> SetCanceledAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => Move(task, BackgroundTaskStatus.Running, BackgroundTaskStatus.Canceled);

    public async Task<bool> SetFaultedAsync(IBackgroundTaskInfo task, bool isTimeout, bool shouldRetry, TimeSpan retryAfter, CancellationToken ct = default)
    {
        Faults.Add((task.Id, isTimeout, shouldRetry, retryAfter));
        return await Move(task, BackgroundTaskStatus.Running, shouldRetry ? BackgroundTaskStatus.Ready : BackgroundTaskStatus.Faulted);
    }

    public Task<bool> DeleteAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => DeleteAsync(task.Id, ct);

    public Task<bool> DeleteAsync(long taskId, CancellationToken ct = default) => Task.FromResult(Tasks.RemoveAll(t => t.Id == taskId) > 0);

    public Task<IList<IBackgroundTaskInfo>> GetScheduledTasksAsync(Guid scheduleId, CancellationToken ct = default) =>
        Task.FromResult<IList<IBackgroundTaskInfo>>(Tasks.Where(t => t.ScheduleId == scheduleId).Cast<IBackgroundTaskInfo>().ToList());

    private Task<bool> Move(IBackgroundTaskInfo task, BackgroundTaskStatus from, BackgroundTaskStatus to)
    {
        var row = Tasks.SingleOrDefault(t => t.Id == task.Id);
        if (row == null || row.Status != from)
        {
            return Task.FromResult(false);
        }
        row.Status = to;
        return Task.FromResult(true);
    }

    public Task<IList<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> UpdateScheduledTimeAsync(long taskId, DateTime scheduledTimeUtc, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<IList<IBackgroundTaskInfo>> AcquireForExecutionAsync(int batchSize, KeyValue[] excludeTenantKeys = null, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<IList<IBackgroundTaskInfo>> AcquireForExecutionAsync(IEnumerable<long> taskIds, Guid? serviceInstanceId = null, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> ReleaseAcquiredForExecutionAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = null, CancellationToken ct = default) => Move(task, BackgroundTaskStatus.Acquired, BackgroundTaskStatus.Ready);
    public Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, Guid serviceInstanceId, DateTime? scheduledTime = null, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, DateTime? scheduledTime = null, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> ReleaseRunningAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = null, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> ExtendLeaseTimeAsync(IBackgroundTaskInfo task, TimeSpan extensionTime, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> IsCancellationRequestedAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<IList<IBackgroundTaskInfo>> RecoverFromAcquiredTimeoutAsync(int batchSize, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<IList<IBackgroundTaskInfo>> CheckRecoverableFromRunningTimeoutAsync(int batchSize, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default)
    {
        var tasks = Tasks.Where(t => t.CorrelationId == correlationId).ToList();
        int Count(BackgroundTaskStatus status) => tasks.Count(t => t.Status == status);
        return Task.FromResult(new BackgroundTaskCount
        {
            WaitingForCorrelationCount = Count(BackgroundTaskStatus.WaitingForCorrelation), ReadyCount = Count(BackgroundTaskStatus.Ready),
            AcquiredCount = Count(BackgroundTaskStatus.Acquired), RunningCount = Count(BackgroundTaskStatus.Running),
            FaultedCount = Count(BackgroundTaskStatus.Faulted), TimeoutCount = Count(BackgroundTaskStatus.Timeout), CanceledCount = Count(BackgroundTaskStatus.Canceled),
        });
    }
}

internal sealed class InMemoryTaskDataStore : IBackgroundTaskDataStore<BackgroundTaskInfo>
{
    public Dictionary<Guid, ITaskDataInfo> Rows { get; } = new();

    public Task<Guid> CreateAsync(ITaskDataInfo taskData, CancellationToken ct = default)
    {
        var id = Guid.NewGuid();
        taskData.SetId(id);
        Rows[id] = taskData;
        return Task.FromResult(id);
    }

    public Task<ITaskDataInfo> GetAsync(Guid id, CancellationToken ct = default) => Task.FromResult(Rows.GetValueOrDefault(id));

    public Task<bool> UpdateTaskFlowIdAsync(Guid id, Guid? taskFlowId, CancellationToken ct = default)
    {
        ((TaskDataInfo<Guid?>)Rows[id]).TaskFlowId = taskFlowId;
        return Task.FromResult(true);
    }

    public Task<ITaskDataInfo> TrySetStartedAsync(Guid id, CancellationToken ct = default)
    {
        var row = (TaskDataInfo<Guid?>)Rows[id];
        if (row.StartTime != null)
        {
            return Task.FromResult<ITaskDataInfo>(null);
        }
        row.StartTime = DateTime.UtcNow;
        return Task.FromResult<ITaskDataInfo>(row);
    }

    public Task<Guid> GetNewTaskIdAsync(CancellationToken ct = default) => Task.FromResult(Guid.NewGuid());
    public bool ShouldPersist(string handlerType) => true;
    public Task<bool> UpdateResultAsync(Guid id, TaskResultStatus resultStatus, string resultValue, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> UpdateArgumentsAsync(Guid id, string arguments, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> UpdateReferenceAsync(Guid id, string reference, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> SetCancellationRequestedAsync(Guid id, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<Guid?> TrySetExternalTaskCompleteAsync(string externalReference, KeyValue tenantId, TaskResultStatus resultStatus, string resultValue, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> DeleteAsync(Guid taskId, CancellationToken ct = default) => throw new NotSupportedException();
}

internal sealed class InMemoryAwaiterStore : IBackgroundTaskAwaiterStore<AwaiterInfo<Guid?>>
{
    public List<IAwaiterInfo> Awaiters { get; } = new();

    public Task<Guid> CreateAsync(IAwaiterInfo awaiter, CancellationToken ct = default)
    {
        awaiter.SetId(Guid.NewGuid());
        Awaiters.Add(awaiter);
        return Task.FromResult(awaiter.Id);
    }

    public Task<IAwaiterInfo> TrySetAwaiterStatusAsync(Guid awaiterId, AwaiterStatus awaiterStatus, CancellationToken ct = default)
    {
        var awaiter = (AwaiterInfo<Guid?>)Awaiters.Single(a => a.Id == awaiterId);
        if (awaiter.Status is not (AwaiterStatus.Pending or AwaiterStatus.Ready))
        {
            return Task.FromResult<IAwaiterInfo>(null);
        }
        awaiter.Status = awaiterStatus;
        return Task.FromResult<IAwaiterInfo>(awaiter);
    }

    public Task<IAwaiterInfo> GetAsync(Guid id, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<IList<IAwaiterInfo>> TrySetReadyOrFinalAsync(Guid awaitedId, KeyValue tenantId, TaskResultStatus resultStatus, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<IAwaiterInfo> TrySetGroupReadyOrFinalAsync(Guid groupId, AwaiterType awaiterType, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<ITaskContinuationInfo> SetReadyAwaiterAsCompletedAsync(Guid awaiterId, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<IList<ITaskResultInfo>> GetTriggeringTasksAsync(Guid taskId, KeyValue tenantId, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<ITaskDataInfo> CheckAwaitedCompletionAsync(string awaitedIdentifier, TaskItemType awaitedType, KeyValue tenantId, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<IList<ITaskContinuationInfo>> GetPendingFlowInitializersAsync(Guid taskFlowId, CancellationToken ct = default) => throw new NotSupportedException();
}

/// <summary>
/// Hands out the handler instances a test registers, by their handler names.
/// </summary>
internal sealed class TestHandlerFactory : IBackgroundTaskHandlerFactory
{
    private readonly Dictionary<string, IBackgroundTaskHandler> _handlers = new();

    public TestHandlerFactory Add(IBackgroundTaskHandler handler)
    {
        _handlers[ComponentNameManager.GetHandlerType(handler.GetType())] = handler;
        return this;
    }

    public Type GetHandlerRegisteredType(ComponentResolutionArgs args, bool throwNotRegistered = true) =>
        _handlers.TryGetValue(args.Name, out var handler) ? handler.GetType()
        : throwNotRegistered ? throw new InvalidOperationException($"Handler {args.Name} is not registered") : null;

    public IBackgroundTaskHandler Create(ComponentResolutionArgs args) => _handlers[args.Name];
}
