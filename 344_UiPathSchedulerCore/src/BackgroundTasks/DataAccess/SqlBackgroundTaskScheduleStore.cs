/*
 * Stores background task schedules in SQL, building each query from a TaskScheduleQueries bound to
 * the given schedule store object and running it through the shared ISqlQueryExecutor. Every
 * method but GetAsync runs its query through the execution strategy with no unit of work and
 * transactional auto-commit on, so each call commits on its own. Methods that change rows report
 * success as an affected-row count above zero. T is the concrete type rows are loaded into, and
 * results are handed back as IScheduleInfo.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Scheduler.Core.BackgroundTasks.DataAccess.Queries;
using UiPath.Scheduler.Core.DataAccess;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.BackgroundTasks.DataAccess
{
    public class SqlBackgroundTaskScheduleStore<T> : IBackgroundTaskScheduleStore<T>
        where T : class, IScheduleInfo, new()
    {
        private readonly ISqlQueryExecutor _queryExecutor;
        private readonly IUnitOfWorkExecutionStrategy _executionStrategy;
        private readonly TaskScheduleQueries _taskScheduleQueries;
        private readonly UtilityQueries _utilityQueries;
        public SqlBackgroundTaskScheduleStore(ISqlObject scheduleStoreObject, ISqlQueryExecutor queryExecutor, IBackgroundTaskServices services)
        {
            ScheduleStoreObject = scheduleStoreObject;
            _queryExecutor = queryExecutor;
            // When the services supply no execution strategy, a default one is built over their
            // unit of work provider.
            _executionStrategy = services.UnitOfWorkExecutionStrategy ?? new DefaultUnitOfWorkExecutionStrategy(services.UnitOfWorkProvider);
            _taskScheduleQueries = new TaskScheduleQueries(scheduleStoreObject);
            _utilityQueries = new UtilityQueries();
        }

        public ISqlObject ScheduleStoreObject { get; }

        public virtual async Task<IScheduleInfo> GetAsync(Guid scheduleId, CancellationToken ct = default(CancellationToken))
        {
            var schedulesExecution = _taskScheduleQueries.GetByIdQuery(scheduleId);
            // GetAsync reads outside the execution strategy, with no unit of work or auto-commit
            // around it.
            return await _queryExecutor.LoadAsync<T>(schedulesExecution, ct) as IScheduleInfo;
        }

        public virtual async Task<Guid> CreateAsync(IScheduleInfo schedule, CancellationToken ct = default(CancellationToken))
        {
            var query = _taskScheduleQueries.CreateScheduleQuery(schedule);
            var scheduleId = await _executionStrategy.ExecuteWithUowAsync(_ => _queryExecutor.ExecuteScalarAsync<Guid>(query, ct), unitOfWork: null, withTransactionalAutoCommit: true, ct: ct);
            // The strategy's result is nullable, so a missing value becomes the default Guid
            // instead of throwing. The caller's schedule object is changed in place, so it carries
            // the new id after this call.
            schedule.SetId(scheduleId.GetValueOrDefault());

            return schedule.Id;
        }

        public virtual Task<bool> SetEnabledAsync(Guid scheduleId, bool enabled, CancellationToken ct = default(CancellationToken))
        {
            var updateScheduleQuery = _taskScheduleQueries.SetEnabledQuery(scheduleId, enabled);
            return _executionStrategy.ExecuteWithUowAsync(async _ =>
            {
                var updatedRows = await _queryExecutor.ExecuteNonQueryAsync(updateScheduleQuery, ct);
                // True only when at least one row was updated. An id that matches no row gives
                // false, not an error.
                return updatedRows > 0;
            }, unitOfWork: null, withTransactionalAutoCommit: true, ct: ct);
        }

        public virtual async Task<IScheduleInfo> UpdateAsync(IScheduleInfo schedule, CancellationToken ct = default(CancellationToken))
        {
            var updateScheduleQuery = _taskScheduleQueries.UpdateQuery(schedule);
            // The update query's result is loaded as T, so the returned schedule reflects what the
            // query reads back rather than the object passed in.
            return await _executionStrategy.ExecuteWithUowAsync(_ => _queryExecutor.LoadAsync<T>(updateScheduleQuery, ct), unitOfWork: null, withTransactionalAutoCommit: true, ct: ct) as IScheduleInfo;
        }

        public virtual Task<bool> DeleteAsync(Guid scheduleId, CancellationToken ct = default(CancellationToken))
        {
            var deleteScheduleQuery = _taskScheduleQueries.DeleteQuery(scheduleId);
            return _executionStrategy.ExecuteWithUowAsync(async _ =>
            {
                var updatedRows = await _queryExecutor.ExecuteNonQueryAsync(deleteScheduleQuery, ct);
                return updatedRows > 0;
            }, unitOfWork: null, withTransactionalAutoCommit: true, ct: ct);
        }

        public virtual Task<bool> TrySetNonConcurrentExecutingAsync(Guid scheduleId, CancellationToken ct = default(CancellationToken))
        {
            var query = _taskScheduleQueries.SetNonConcurrentExecutingQuery(scheduleId);
            return _executionStrategy.ExecuteWithUowAsync(async _ =>
            {
                // A result of zero updated rows gives false, which tells the caller that this call
                // did not mark the schedule as executing.
                var updatedRows = await _queryExecutor.ExecuteNonQueryAsync(query, ct);
                return updatedRows > 0;
            }, unitOfWork: null, withTransactionalAutoCommit: true, ct: ct);
        }

        public virtual Task<bool> SetNonConcurrentCompletedAsync(Guid scheduleId, CancellationToken ct = default(CancellationToken))
        {
            var updateScheduleQuery = _taskScheduleQueries.SetNonConcurrentCompletedQuery(scheduleId);
            return _executionStrategy.ExecuteWithUowAsync(async _ =>
            {
                var updatedRows = await _queryExecutor.ExecuteNonQueryAsync(updateScheduleQuery, ct);
                return updatedRows > 0;
            }, unitOfWork: null, withTransactionalAutoCommit: true, ct: ct);
        }

        public virtual Task<bool> ScheduleExistsAsync(Guid scheduleId, CancellationToken ct = default(CancellationToken))
        {
            var query = _taskScheduleQueries.ScheduleExistsQuery(scheduleId);
            // Comparing the nullable scalar with true turns a null result into false.
            return _executionStrategy.ExecuteWithUowAsync(async _ => true == (await _queryExecutor.ExecuteScalarAsync<bool>(query, ct)), unitOfWork: null, withTransactionalAutoCommit: true, ct: ct);
        }

        public virtual Task<bool> AcquireLockAsync(Guid scheduleId, CancellationToken ct = default(CancellationToken))
        {
            // The lock resource is the schedule id as text, so different schedules take
            // independent locks. The call also passes 30000 and the owner "Transaction".
            var query = _utilityQueries.CreateAcquireLockQuery(scheduleId.ToString(), 30000, "Transaction");
            // A result of zero or more counts as acquired, and a negative one as not. For example,
            // 0 or 1 gives true and -1 gives false. A null scalar also gives false, because the
            // comparison with a null nullable int is false.
            return _executionStrategy.ExecuteWithUowAsync(async _ => 0 <= (await _queryExecutor.ExecuteScalarAsync<int>(query, ct)), unitOfWork: null, withTransactionalAutoCommit: true, ct: ct);
        }
    }
}
