/*
 * Keeps a queue of background tasks in SQL Server. The SQL text comes from a TaskQueueQueries
 * object that is built lazily, once the database type of the ScheduledTime column has been read,
 * and the queries run through the ISqlQueryExecutor. Most state changes run inside a transaction
 * supplied by the unit-of-work execution strategy. They load the changed row back and copy it into
 * the caller's task with Update, and return false when no row comes back. When task data is
 * enabled, enqueueing also gets the task id from the separate task data store, and cancellation
 * checks read from that store.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.DataAccess.Queries;
using UiPath.Scheduler.Core.Exceptions;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Threading;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.DataAccess.SqlServer;

/// <summary>
/// Sql Server specific task queue store class.
/// </summary>
public class SqlBackgroundTaskQueueStore<T> : IBackgroundTaskQueueStore<T>
    where T : class, IBackgroundTaskInfo, new()
{
    private readonly ISqlQueryExecutor _queryExecutor;
    private readonly IUnitOfWorkExecutionStrategy _executionStrategy;
    private readonly AsyncLazy<TaskQueueQueries> _taskQueueQueries;
    private readonly IBackgroundTaskDataStore<T> _taskDataStore;
    /// <summary>
    /// Cached map from column name to database type, filled by the lazy query factory; the factory
    /// reads the database only while this is still null.
    /// </summary>
    private IDictionary<string, IDbTypeInfo> _dateTimeColumnTypes;

    /// <summary>
    /// Initializes a new instance of the <see cref="SqlBackgroundTaskQueueStore{T}"/> class.
    /// </summary>
    /// <param name="queueConfig">The queue configuration to be used.</param>
    /// <param name="queueStoreObject">The object which stores the persisted queue data.</param>
    /// <param name="queryExecutor">The SQL data access facility.</param>
    public SqlBackgroundTaskQueueStore(
        IBackgroundTaskQueueConfig queueConfig,
        ISqlObject queueStoreObject,
        ISqlQueryExecutor queryExecutor,
        IBackgroundTaskDataStore<T> taskDataStore,
        IBackgroundTaskServices services,
        IEnumerable<ITvpSqlObject> tvpDefinitions)
    {
        // Fails at construction when the configuration needs task data but no store was given; the
        // shorter constructor always passes a null store, so it fails here whenever
        // TaskDataEnabled is set.
        if (queueConfig.TaskDataEnabled && taskDataStore is null)
            throw new ConfigurationException($"Queue {queueConfig.QueueName} must provide a store configuration where {nameof(queueConfig.TaskDataEnabled)} is true", null);

        QueueConfig = queueConfig;
        QueueStoreObject = queueStoreObject;
        _taskDataStore = taskDataStore;
        _queryExecutor = queryExecutor;
        // Uses the strategy from services when there is one, otherwise a default strategy built
        // over the unit-of-work provider.
        _executionStrategy = services.UnitOfWorkExecutionStrategy ?? new DefaultUnitOfWorkExecutionStrategy(services.UnitOfWorkProvider);

        // Null entries are dropped; a null tvpDefinitions leaves tvps null, and that null is
        // passed on to the queries unchanged.
        ITvpSqlObject[] tvps = tvpDefinitions?.Where(t => t is not null).ToArray();

        if (tvps is not null)
        {
            // Counts distinct KeyType values: for example, two TVPs both keyed by long give one
            // group against a length of two, so construction throws.
            var distinctCount = tvps.GroupBy(t => t.KeyType).Count();

            if (distinctCount != tvps.Length)
                throw new Exception("Only one tvp per type can be defined!");
        }

        // Defers the metadata round trip until the first use; every query-building method awaits
        // this first, so the first call on the store pays for the column lookup.
        _taskQueueQueries = new AsyncLazy<TaskQueueQueries>(async () =>
        {
            if (_dateTimeColumnTypes is null)
                _dateTimeColumnTypes = await _queryExecutor.DetermineDateTimeColumnTypesAsync(QueueStoreObject.FullyQualifiedObjectName, new[] { nameof(BackgroundTaskInfo.ScheduledTime) });

            return new(queueConfig, queueStoreObject, _dateTimeColumnTypes[nameof(BackgroundTaskInfo.ScheduledTime)], tvps);
        });
    }

    public SqlBackgroundTaskQueueStore(
        IBackgroundTaskQueueConfig queueConfig,
        ISqlObject queueStoreObject,
        ISqlQueryExecutor queryExecutor,
        IBackgroundTaskServices services,
        IEnumerable<ITvpSqlObject> tvpDefinitions)
        : this(queueConfig, queueStoreObject, queryExecutor, null, services, tvpDefinitions)
    {
    }

    #region Properties

    /// <summary>
    /// Passed with the excluded tenant keys into the batch acquire query.
    /// </summary>
    public int MaxExcludedTenantsCount { get; set; } = 1000;

    public IBackgroundTaskQueueConfig QueueConfig { get; }

    public ISqlObject QueueStoreObject { get; }

    public bool TaskDataEnabled
    {
        // True only when the configuration asks for task data and a store was actually supplied.
        get => QueueConfig.TaskDataEnabled && _taskDataStore is not null;
    }

    #endregion

    #region IBackgroundTaskQueueStore members

    public async Task<long> EnqueueAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
    {
        // it's impossible to have deduplication scenario BOTH with task data and without it
        bool deduplicated = QueueConfig.DeduplicationEnabled && !string.IsNullOrWhiteSpace(task.DeduplicationScope);
        // A deduplicated task never touches the task data store.
        bool useTaskData = !deduplicated && TaskDataEnabled;
        // Full task data is stored only for handler types the store says to persist; other tasks
        // only get an id from it.
        bool taskDataPersistence = useTaskData && _taskDataStore.ShouldPersist(task.HandlerType);

        // Runs in one transaction, so task data creation, the queue insert and the reference
        // update commit or roll back together.
        var id = await _executionStrategy.ExecuteWithTransactionAsync(async (_) =>
        {
            // An id is assigned only when the caller left UniqueId at its default value; an id
            // that is already set is kept.
            if (task.UniqueId == default)
            {
                Guid taskId = Guid.Empty;

                if (useTaskData)
                {
                    // When persisting, the store saves the task data and returns the id it
                    // created; otherwise it only hands out a new id.
                    taskId = taskDataPersistence
                                 ? await _taskDataStore.CreateAsync(task.ToTaskData(), ct)
                                 : await _taskDataStore.GetNewTaskIdAsync(ct);
                }
                else
                {
                    taskId = Guid.NewGuid();
                }

                task.SetTaskId(taskId);
            }
            // The deduplicated flag selects the insert form whose result is loaded as a task row
            // instead of read as a scalar id.
            var query = (await _taskQueueQueries).InsertQuery(task, deduplicated);

            long? id;

            if (!deduplicated)
            {
                id = await _queryExecutor.ExecuteScalarAsync<long>(query, ct);
            }
            else
            {
                // For a deduplicated task the query yields a task row. Its Arguments must equal
                // the new task's, otherwise the throw below aborts the transaction.
                var existingTask = await _queryExecutor.LoadAsync<T>(query, ct);

                if (existingTask.Arguments != task.Arguments)
                {
                    throw new ArgumentException(
                        "The task could not be enqueued because a task for this handler and handler synchronization scope with different arguments is " +
                        "already enqueued. Change the arguments or the handler synchronization scope.");
                }

                id = existingTask.Id;
            }

            // Stores the queue id as a string reference on the task data, only when task data was
            // persisted and the configuration enables it.
            if (id.HasValue && taskDataPersistence && QueueConfig.SetIdAsTaskReferenceEnabled)
                await _taskDataStore.UpdateReferenceAsync(task.UniqueId, id.Value.ToString(), ct);

            return id;
        }, true, ct: ct);

        // A null id becomes 0 here through GetValueOrDefault.
        task.SetId(id.GetValueOrDefault());

        return task.Id;
    }

    /// <summary>
    /// Read-only and not wrapped in a transaction; a null list is returned as null, otherwise it is
    /// sorted with BackgroundTaskInfoComparer.
    /// </summary>
    public async Task<IList<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default)
    {
        var query = (await _taskQueueQueries).GetAcquiredQuery(serviceInstanceId);
        var tasks = await _queryExecutor.LoadListAsync<T, IBackgroundTaskInfo>(query, ct);
        tasks?.Sort(new BackgroundTaskInfoComparer());
        return tasks;
    }

    public async Task<bool> DeleteAsync(long taskId, CancellationToken ct = default)
    {
        // This delete reads its count as a scalar cast to int, while the overload below uses the
        // row count of a non-query.
        var affected = await _executionStrategy.ExecuteWithTransactionAsync(async (_) => (int)await _queryExecutor.ExecuteScalarAsync((await _taskQueueQueries).DeleteByIdQuery(taskId), ct), true, ct: ct);

        return 0 < affected;
    }

    public async Task<bool> DeleteAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
    {
        var affected = await _executionStrategy.ExecuteWithTransactionAsync(async (_) => await _queryExecutor.ExecuteNonQueryAsync((await _taskQueueQueries).DeleteQuery(task), ct), true, ct: ct);

        return 0 < affected;
    }

    /// <summary>
    /// As with delete by id, the affected count comes back as a scalar; a positive value means the
    /// row was updated.
    /// </summary>
    public async Task<bool> UpdateScheduledTimeAsync(long taskId, DateTime scheduledTimeUtc, CancellationToken ct = default)
    {
        var affected = await _executionStrategy.ExecuteWithTransactionAsync(async (_) => (int)await _queryExecutor.ExecuteScalarAsync((await _taskQueueQueries).UpdateScheduledTimeQuery(taskId, scheduledTimeUtc), ct), true, ct: ct);

        return 0 < affected;
    }

    /// <summary>
    /// Acquiring changes rows, so the query runs in a transaction; the tenant exclusions and
    /// MaxExcludedTenantsCount are handed to the query builder.
    /// </summary>
    public async Task<IList<IBackgroundTaskInfo>> AcquireForExecutionAsync(int batchSize, KeyValue[] excludeTenantKeys = null, CancellationToken ct = default)
    {
        var queries = await _taskQueueQueries;
        var query = queries.AcquireForExecutionQuery(batchSize, excludeTenantKeys, MaxExcludedTenantsCount);

        var tasks = await _executionStrategy.ExecuteWithTransactionAsync((_) => _queryExecutor.LoadListAsync<T, IBackgroundTaskInfo>(query, ct), true, ct: ct);
        tasks?.Sort(new BackgroundTaskInfoComparer());
        return tasks;
    }

    public async Task<IList<IBackgroundTaskInfo>> AcquireForExecutionAsync(IEnumerable<long> taskIds, Guid? serviceInstanceId = null, CancellationToken ct = default)
    {
        // A null or empty id list returns an empty array without touching the database.
        if (taskIds.IsNullOrEmpty()) return Array.Empty<IBackgroundTaskInfo>();

        // With no instance given, tasks are acquired for this queue's configured service instance.
        serviceInstanceId ??= QueueConfig.ServiceInstanceID;

        var queries = await _taskQueueQueries;
        var query = queries.AcquireForExecutionQuery(serviceInstanceId.Value, taskIds.ToList());

        var tasks = await _executionStrategy.ExecuteWithTransactionAsync((_) => _queryExecutor.LoadListAsync<T, IBackgroundTaskInfo>(query, ct), true, ct: ct);
        tasks?.Sort(new BackgroundTaskInfoComparer());
        return tasks;
    }

    /// <summary>
    /// When no row comes back the task is left unchanged and false is returned.
    /// </summary>
    public async Task<bool> ReleaseAcquiredForExecutionAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = null, CancellationToken ct = default)
    {
        var queries = await _taskQueueQueries;
        var query = queries.ReleaseAcquiredForExecutionQuery(task, scheduledTime);

        var data = await _executionStrategy.ExecuteWithTransactionAsync((_) => _queryExecutor.LoadAsync<T>(query, ct), true, ct: ct);
        if (data is not null)
            task.Update(data);

        return data is not null;
    }

    public async Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, Guid serviceInstanceId, DateTime? scheduledTime = null, CancellationToken ct = default)
    {
        // An empty id list returns 0 without building a query.
        if (!taskIds.Any()) return 0;

        // Ids go to the query in ascending order; for example [7, 3, 5] becomes [3, 5, 7].
        var sortedIds = taskIds.ToList();
        sortedIds.Sort();

        var queries = await _taskQueueQueries;
        var query = queries.ReleaseAcquiredForExecutionQuery(serviceInstanceId, sortedIds, scheduledTime);

        // Runs without the execution strategy's transaction; a null scalar gives 0.
        return (await _queryExecutor.ExecuteScalarAsync<int>(query, ct)).GetValueOrDefault();
    }

    /// <summary>
    /// Releases the tasks held by this queue's own configured service instance.
    /// </summary>
    public Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, DateTime? scheduledTime = null, CancellationToken ct = default)
        => ReleaseAcquiredForExecutionAsync(taskIds, QueueConfig.ServiceInstanceID, scheduledTime, ct);

    /// <summary>
    /// The task is updated from the returned row only when the status change matched a row.
    /// </summary>
    public async Task<bool> SetRunningAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
    {
        var queries = await _taskQueueQueries;
        var query = queries.SetRunningQuery(task);

        var affected = await _executionStrategy.ExecuteWithTransactionAsync((_) => _queryExecutor.LoadAsync<T>(query, ct), true, ct: ct);
        if (affected is not null)
            task.Update(affected);

        return affected is not null;
    }

    public async Task<bool> SetSuccessfulAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
    {
        // Uses the same deduplication rule as enqueueing, so a task is treated the same way at
        // both ends of its life.
        bool deduplicated = QueueConfig.DeduplicationEnabled && !string.IsNullOrWhiteSpace(task.DeduplicationScope);

        var queries = await _taskQueueQueries;
        var query = queries.SetSuccessfulQuery(task, deduplicated);

        Func<Task<T>> setSuccessfulStrategy;

        if (!deduplicated)
        {
            // Without deduplication a single query marks the task successful.
            setSuccessfulStrategy = async () => await _queryExecutor.LoadAsync<T>(query, ct);
        }
        else
        {
            // guard against lost scheduled updates, e.g.
            // concurrent UpdateSchedule happend on the same task instance. We guard against this case by releasing the task if
            // we can't set it as successful. It will be then available for processing after the update scheduled runs.
            // UpdateSchedule relies on the running status and it might be that we'll increase attempts count on this instance after the
            // UpdateSchedule happened. In this case ScheduleLoop will get an exception.

            setSuccessfulStrategy = async () =>
            {
                // Awaiting the lazy factory again returns the same instance that was already
                // built.
                var queries = await _taskQueueQueries;

                // The release query takes the current time as its scheduled time.
                var releaseQuery = queries.ReleaseRunningQuery(task, SystemTime.UtcNow);
                // Tries to mark the task successful first; the release runs only when that query
                // returns no row.
                var data = await _queryExecutor.LoadAsync<T>(query, ct);
                if (data is null)
                {
                    data = await _queryExecutor.LoadAsync<T>(releaseQuery, ct);
                }
                return data;
            };
        }

        // Both the success attempt and any fallback release run inside one transaction.
        var affected = await _executionStrategy.ExecuteWithTransactionAsync((_) => setSuccessfulStrategy(), true, ct: ct);

        if (affected is not null)
            task.Update(affected);

        return affected is not null;
    }

    public async Task<bool> SetFaultedAsync(IBackgroundTaskInfo task, bool isTimeout, bool shouldRetry, TimeSpan retryAfter, CancellationToken ct = default)
    {
        SqlQuery query;
        // A retry puts the task back as Ready with retryAfter in seconds, for example 90 seconds
        // becomes 90.0; isTimeout is ignored on this branch.
        if (shouldRetry)
        {
            var queries = await _taskQueueQueries;
            query = queries.SetRetryQuery(task, BackgroundTaskStatus.Ready, retryAfter.TotalSeconds);
        }
        else
        {
            var queries = await _taskQueueQueries;
            // Without a retry, a timeout is recorded as Timeout and any other failure as Faulted.
            query = queries.SetFaultedOrCanceledQuery(task, isTimeout ? BackgroundTaskStatus.Timeout /* Retry has priority */ : BackgroundTaskStatus.Faulted);
        }

        var affected = await _executionStrategy.ExecuteWithTransactionAsync((_) => _queryExecutor.LoadAsync<T>(query, ct), true, ct: ct);

        if (affected is not null)
            task.Update(affected);

        return affected is not null;
    }

    public async Task<bool> SetCanceledAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
    {
        var queries = await _taskQueueQueries;
        // Cancellation uses the same query as faulting, with status Canceled.
        var query = queries.SetFaultedOrCanceledQuery(task, BackgroundTaskStatus.Canceled);

        var affected = await _executionStrategy.ExecuteWithTransactionAsync((_) => _queryExecutor.LoadAsync<T>(query, ct), true, ct: ct);

        if (affected is not null)
            task.Update(affected);

        return affected is not null;
    }

    public async Task<bool> ReleaseRunningAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = null, CancellationToken ct = default)
    {
        var queries = await _taskQueueQueries;
        // A null scheduledTime is passed straight to the query builder.
        var query = queries.ReleaseRunningQuery(task, scheduledTime);

        var affected = await _executionStrategy.ExecuteWithTransactionAsync((_) => _queryExecutor.LoadAsync<T>(query, ct), true, ct: ct);

        if (affected is not null)
            task.Update(affected);

        return affected is not null;
    }

    public async Task<bool> ExtendLeaseTimeAsync(IBackgroundTaskInfo task, TimeSpan extensionTime, CancellationToken ct = default)
    {
        var queries = await _taskQueueQueries;
        // The task is updated from the row the query returns; no row means false.
        var query = queries.ExtendLeaseTimeQuery(task, extensionTime);

        var affected = await _executionStrategy.ExecuteWithTransactionAsync((_) => _queryExecutor.LoadAsync<T>(query, ct), true, ct: ct);

        if (affected is not null)
            task.Update(affected);

        return affected is not null;
    }
    
    public async Task<bool> IsCancellationRequestedAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
    {
        // Returns false without a database call when task data is off or this handler's data is
        // not persisted.
        if (!TaskDataEnabled || !_taskDataStore.ShouldPersist(task.HandlerType))
            return false;

        var taskData = await _taskDataStore.GetAsync(task.UniqueId, ct);
        // A task with no stored data counts as not cancelled.
        return taskData?.IsCancellationRequested == true;
    }

    public async Task<IList<IBackgroundTaskInfo>> RecoverFromAcquiredTimeoutAsync(int batchSize, CancellationToken ct = default)
    {
        // Runs in a transaction; unlike the other list reads, the result is not sorted.
        return await _executionStrategy.ExecuteWithTransactionAsync(
            async (_) => await _queryExecutor.LoadListAsync<T, IBackgroundTaskInfo>(
                (await _taskQueueQueries).RecoverFromAcquiredTimeoutQuery(batchSize), ct)
            , true, ct: ct);
    }

    public async Task<IList<IBackgroundTaskInfo>> CheckRecoverableFromRunningTimeoutAsync(int batchSize, CancellationToken ct = default)
    {
        // Same pattern as the acquired-timeout recovery: a transaction and an unsorted result.
        return await _executionStrategy.ExecuteWithTransactionAsync(
            async (_) => await _queryExecutor.LoadListAsync<T, IBackgroundTaskInfo>(
                (await _taskQueueQueries).CheckRecoverableFromRunningTimeoutQuery(batchSize), ct)
        , true, ct: ct);
    }

    public async Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default)
    {
        var result = await _queryExecutor.LoadListAsync<BackgroundTaskCount>((await _taskQueueQueries).GetTaskCountByCorrelationIdQuery(correlationId), ct);
        // SingleOrDefault gives the default for no rows and throws if the query returns more than
        // one.
        return result.SingleOrDefault();
    }

    public async Task<IList<IBackgroundTaskInfo>> GetScheduledTasksAsync(Guid scheduleId, CancellationToken ct = default)
    {
        // Read without a transaction, then sorted with BackgroundTaskInfoComparer when the list is
        // not null.
        var query = (await _taskQueueQueries).GetScheduledTasksQuery(scheduleId);
        var tasks = await _queryExecutor.LoadListAsync<T, IBackgroundTaskInfo>(query, ct);
        tasks?.Sort(new BackgroundTaskInfoComparer());
        return tasks;
    }

    #endregion
}
