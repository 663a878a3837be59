/*
 * Stores background-task schedules in a SQL Server object by turning each store call into a query
 * built by TaskScheduleQueries and run through the query executor. GetAsync runs its query
 * directly. Every write, flag change, existence check and lock request runs inside the
 * unit-of-work execution strategy's transaction. The store and its query builder share one
 * ISqlObject, so all statements target the same object. The non-concurrent execution methods
 * return true only when the executing counter has really moved to the expected state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.DataAccess.Queries;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.DataAccess.SqlServer;

/// <summary>
/// T is the concrete IScheduleInfo type that loaded schedule rows are read into.
/// </summary>
public class SqlBackgroundTaskScheduleStore<T> : IBackgroundTaskScheduleStore<T>
    where T : class, IScheduleInfo, new()
{
    /// <summary>
    /// Baseline that the executing-count checks compare against.
    /// </summary>
    private const long LongZero = 0;

    private readonly ISqlQueryExecutor _queryExecutor;
    private readonly IUnitOfWorkExecutionStrategy _executionStrategy;
    private readonly TaskScheduleQueries _taskScheduleQueries;

    public SqlBackgroundTaskScheduleStore(
        ISqlObject scheduleStoreObject,
        ISqlQueryExecutor queryExecutor,
        IBackgroundTaskServices services)
    {

        ScheduleStoreObject = scheduleStoreObject;
        _queryExecutor = queryExecutor;
        // When the services bundle gives no strategy, a default one is built over its unit-of-work
        // provider.
        _executionStrategy = services.UnitOfWorkExecutionStrategy ??
                             new DefaultUnitOfWorkExecutionStrategy(services.UnitOfWorkProvider);
        // The queries are bound to the same store object that ScheduleStoreObject exposes.
        _taskScheduleQueries = new TaskScheduleQueries(scheduleStoreObject);
    }

    public ISqlObject ScheduleStoreObject { get; }

    /// <summary>
    /// Unlike the other methods, this read does not go through the execution strategy.
    /// </summary>
    public virtual async Task<IScheduleInfo?> GetAsync(Guid scheduleId, bool locked = false, CancellationToken ct = default)
    {
        var query = _taskScheduleQueries.GetByIdQuery(scheduleId, locked);

        return await _queryExecutor
            .LoadAsync<T>(query, ct);
    }

    public virtual async Task<Guid> CreateAsync(IScheduleInfo schedule, CancellationToken ct = default)
    {
        var query = _taskScheduleQueries.CreateQuery(schedule);

        var id =  await _executionStrategy.ExecuteWithTransactionAsync(_ => _queryExecutor.ExecuteScalarAsync<Guid>(query, ct), true, ct);
        // A null result from the strategy is stored as Guid.Empty. The returned id is read back
        // from the schedule after SetId.
        schedule.SetId(id ?? Guid.Empty);

        return schedule.Id;
    }

    public virtual Task<bool> SetEnabledAsync(Guid scheduleId, bool enabled, CancellationToken ct = default)
    {
        var query = _taskScheduleQueries.SetEnabledQuery(scheduleId, enabled);

        // Returns true when at least one row was changed, so an unknown id gives false.
        return _executionStrategy.ExecuteWithTransactionAsync(async _ =>
        {
            var recordsAffected = await _queryExecutor.ExecuteNonQueryAsync(query, ct);

            return 0 < recordsAffected;
        }, true, ct);
    }

    /// <summary>
    /// Returns the row loaded by the update query as a T, not the instance that was passed in.
    /// </summary>
    public virtual async Task<IScheduleInfo> UpdateAsync(IScheduleInfo schedule, CancellationToken ct = default)
    {
        var query = _taskScheduleQueries.UpdateQuery(schedule);

        return await _executionStrategy.ExecuteWithTransactionAsync(_ =>
                _queryExecutor.LoadAsync<T>(query, ct), true, ct);
    }

    public virtual Task<bool> DeleteAsync(Guid scheduleId, CancellationToken ct = default)
    {
        var query = _taskScheduleQueries.DeleteQuery(scheduleId);

        // Returns true when at least one row was deleted, so zero affected rows gives false.
        return _executionStrategy.ExecuteWithTransactionAsync(async _ =>
        {
            var recordsAffected = await _queryExecutor.ExecuteNonQueryAsync(query, ct);

            return 0 < recordsAffected;
        }, true, ct);
    }

    public virtual async Task<bool> SetNonConcurrentExecutingAsync(Guid scheduleId, CancellationToken ct = default)
    {
        var query = _taskScheduleQueries.SetNonConcurrentExecutingQuery(scheduleId);
        var executingInfo = await _executionStrategy
            .ExecuteWithTransactionAsync(_ =>
                _queryExecutor.LoadAsync<ScheduleExecutingInfo>(query, ct), true, ct);

        // Returns true only if the counter is positive and changed. Old 0 and new 1 gives true,
        // old 1 and new 1 gives false, and no loaded row gives false.
        return executingInfo is { ExecutingCount: > LongZero } && executingInfo.ExecutingCount != executingInfo.ExecutingCountOldValue;
    }

    public virtual async Task<bool> SetNonConcurrentCompletedAsync(Guid scheduleId, CancellationToken ct = default)
    {
        var query = _taskScheduleQueries.SetNonConcurrentCompletedQuery(scheduleId);
        var executingInfo = await _executionStrategy
            .ExecuteWithTransactionAsync(_ =>
                _queryExecutor.LoadAsync<ScheduleExecutingInfo>(query, ct), true, ct);

        // Returns true only if the counter dropped to zero in this call. Old 1 and new 0 gives
        // true, while old 0 and new 0 gives false.
        return executingInfo is { ExecutingCount: LongZero } && executingInfo.ExecutingCount != executingInfo.ExecutingCountOldValue;
    }

    public virtual Task<bool> ScheduleExistsAsync(Guid scheduleId, CancellationToken ct = default)
    {
        var query = _taskScheduleQueries.ScheduleExistsQuery(scheduleId);

        return _executionStrategy.ExecuteWithTransactionAsync(async _ =>
        {
            bool assumedExistFlag = true;
            var scheduleExists = await _queryExecutor.ExecuteScalarAsync<bool>(query, ct);

            // Returns true only when the scalar result is true.
            return assumedExistFlag == scheduleExists;
        }, true, ct);
    }

    public virtual Task<bool> AcquireLockAsync(Guid scheduleId, CancellationToken ct = default)
    {
        // The lock is keyed by the schedule id's string form, with a fixed 30000 value and
        // "Transaction" as the other arguments.
        var query = UtilityQueries.AcquireLockQuery(scheduleId.ToString(), 30000, "Transaction");

        return _executionStrategy.ExecuteWithTransactionAsync(async _ =>
        {
            const int returnCode = 0;
            int? acquireResult = await _queryExecutor.ExecuteScalarAsync<int>(query, ct);

            // Any non-negative result counts as acquired, and a negative one such as -1 gives
            // false.
            return returnCode <= acquireResult;
        }, true, ct);
    }
}
