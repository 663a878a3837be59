using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.Schedules.Model;

namespace Enterprise.Tests.P045;

// Test helpers: the scheduler's own stores speak T-SQL to SQL Server, so these keep the task and
// schedule rows in memory; the hosted queue's loops call them from their own threads.

internal sealed class InMemoryHostQueueStore : IBackgroundTaskQueueStore<BackgroundTaskInfo>
{
    private readonly List<BackgroundTaskInfo> _tasks = new();
    private long _nextId;

    public InMemoryHostQueueStore(IBackgroundTaskQueueConfig queueConfig) => QueueConfig = queueConfig;

    public IBackgroundTaskQueueConfig QueueConfig { get; }

    public BackgroundTaskInfo[] Tasks { get { lock (_tasks) return _tasks.ToArray(); } }

    public Task<long> EnqueueAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
    {
        lock (_tasks)
        {
            var row = (BackgroundTaskInfo)task;
            row.Id = ++_nextId;
            _tasks.Add(row);
            return Task.FromResult(row.Id);
        }
    }

    public Task<IList<IBackgroundTaskInfo>> AcquireForExecutionAsync(int batchSize, KeyValue[] excludeTenantKeys = null, CancellationToken ct = default)
    {
        lock (_tasks)
        {
            var due = _tasks.Where(t => t.Status == BackgroundTaskStatus.Ready && t.ScheduledTime <= DateTime.UtcNow + QueueConfig.AcquireLookAheadPeriod)
                .OrderBy(t => t.ScheduledTime).Take(batchSize).ToList();
            foreach (var task in due)
            {
                task.Status = BackgroundTaskStatus.Acquired;
                task.AcquiredBy = QueueConfig.ServiceInstanceID;
            }
            return Task.FromResult<IList<IBackgroundTaskInfo>>(due.Cast<IBackgroundTaskInfo>().ToList());
        }
    }

    public Task<bool> SetRunningAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => Move(task.Id, BackgroundTaskStatus.Acquired, BackgroundTaskStatus.Running);
    public Task<bool> SetSuccessfulAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => Move(task.Id, BackgroundTaskStatus.Running, BackgroundTaskStatus.Successful);
    public Task<bool> SetCanceledAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => Move(task.Id, BackgroundTaskStatus.Running, BackgroundTaskStatus.Canceled);
    public Task<bool> SetFaultedAsync(IBackgroundTaskInfo task, bool isTimeout, bool shouldRetry, TimeSpan retryAfter, CancellationToken ct = default) =>
        Move(task.Id, BackgroundTaskStatus.Running, shouldRetry ? BackgroundTaskStatus.Ready : BackgroundTaskStatus.Faulted);
    public Task<bool> ReleaseRunningAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = null, CancellationToken ct = default) => Move(task.Id, BackgroundTaskStatus.Running, BackgroundTaskStatus.Ready);
    public Task<bool> ReleaseAcquiredForExecutionAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = null, CancellationToken ct = default) => Move(task.Id, BackgroundTaskStatus.Acquired, BackgroundTaskStatus.Ready);

    public async Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, DateTime? scheduledTime = null, CancellationToken ct = default)
    {
        var released = 0;
        foreach (var id in taskIds)
        {
            released += await Move(id, BackgroundTaskStatus.Acquired, BackgroundTaskStatus.Ready) ? 1 : 0;
        }
        return released;
    }

    public Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, Guid serviceInstanceId, DateTime? scheduledTime = null, CancellationToken ct = default) =>
        ReleaseAcquiredForExecutionAsync(taskIds, scheduledTime, ct);

    public Task<bool> DeleteAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => DeleteAsync(task.Id, ct);

    public Task<bool> DeleteAsync(long taskId, CancellationToken ct = default)
    {
        lock (_tasks) return Task.FromResult(_tasks.RemoveAll(t => t.Id == taskId) > 0);
    }

    public Task<IList<IBackgroundTaskInfo>> GetScheduledTasksAsync(Guid scheduleId, CancellationToken ct = default)
    {
        lock (_tasks) return Task.FromResult<IList<IBackgroundTaskInfo>>(_tasks.Where(t => t.ScheduleId == scheduleId).Cast<IBackgroundTaskInfo>().ToList());
    }

    public Task<IList<IBackgroundTaskInfo>> RecoverFromAcquiredTimeoutAsync(int batchSize, CancellationToken ct = default) => Task.FromResult<IList<IBackgroundTaskInfo>>(new List<IBackgroundTaskInfo>());
    public Task<IList<IBackgroundTaskInfo>> CheckRecoverableFromRunningTimeoutAsync(int batchSize, CancellationToken ct = default) => Task.FromResult<IList<IBackgroundTaskInfo>>(new List<IBackgroundTaskInfo>());
    public Task<bool> ExtendLeaseTimeAsync(IBackgroundTaskInfo task, TimeSpan extensionTime, CancellationToken ct = default) => Task.FromResult(true);
    public Task<bool> IsCancellationRequestedAsync(IBackgroundTaskInfo task, CancellationToken ct = default) => Task.FromResult(false);

    private Task<bool> Move(long taskId, BackgroundTaskStatus from, BackgroundTaskStatus to)
    {
        lock (_tasks)
        {
            var row = _tasks.SingleOrDefault(t => t.Id == taskId);
            if (row == null || row.Status != from)
            {
                return Task.FromResult(false);
            }
            row.Status = to;
            return Task.FromResult(true);
        }
    }

    public Task<IList<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> UpdateScheduledTimeAsync(long taskId, DateTime scheduledTimeUtc, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<IList<IBackgroundTaskInfo>> AcquireForExecutionAsync(IEnumerable<long> taskIds, Guid? serviceInstanceId = null, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default) => throw new NotSupportedException();
}

internal sealed class InMemoryHostScheduleStore : IBackgroundTaskScheduleStore<ScheduleInfo>
{
    private readonly Dictionary<Guid, ScheduleInfo> _schedules = new();

    public Task<Guid> CreateAsync(IScheduleInfo schedule, CancellationToken ct = default)
    {
        lock (_schedules)
        {
            var id = schedule.Id == Guid.Empty ? Guid.NewGuid() : schedule.Id;
            schedule.SetId(id);
            _schedules[id] = (ScheduleInfo)schedule;
            return Task.FromResult(id);
        }
    }

    public Task<IScheduleInfo> GetAsync(Guid scheduleId, bool locked = false, CancellationToken ct = default)
    {
        lock (_schedules) return Task.FromResult<IScheduleInfo>(_schedules.GetValueOrDefault(scheduleId));
    }

    public Task<bool> SetEnabledAsync(Guid scheduleId, bool enabled, CancellationToken ct = default) => Change(scheduleId, s => s.Enabled = enabled);

    public Task<bool> SetNonConcurrentExecutingAsync(Guid scheduleId, CancellationToken ct = default)
    {
        lock (_schedules)
        {
            return Task.FromResult(_schedules.TryGetValue(scheduleId, out var schedule) && (schedule.ExecutingCount ?? 0) == 0 && (schedule.ExecutingCount = 1) == 1);
        }
    }

    public Task<bool> SetNonConcurrentCompletedAsync(Guid scheduleId, CancellationToken ct = default) => Change(scheduleId, s => s.ExecutingCount = 0);

    public Task<bool> ScheduleExistsAsync(Guid scheduleId, CancellationToken ct = default)
    {
        lock (_schedules) return Task.FromResult(_schedules.ContainsKey(scheduleId));
    }

    public Task<bool> DeleteAsync(Guid scheduleId, CancellationToken ct = default)
    {
        lock (_schedules) return Task.FromResult(_schedules.Remove(scheduleId));
    }

    public Task<bool> AcquireLockAsync(Guid scheduleId, CancellationToken ct = default) => ScheduleExistsAsync(scheduleId, ct);

    public Task<IScheduleInfo> UpdateAsync(IScheduleInfo schedule, CancellationToken ct = default) => throw new NotSupportedException();

    private Task<bool> Change(Guid scheduleId, Action<ScheduleInfo> change)
    {
        lock (_schedules)
        {
            if (!_schedules.TryGetValue(scheduleId, out var schedule))
            {
                return Task.FromResult(false);
            }
            change(schedule);
            return Task.FromResult(true);
        }
    }
}
