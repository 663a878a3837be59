/*
 * Fixes the generic SQL queue store's task type to BackgroundTaskInfo, so it can be used without a
 * type argument.
 */
using UiPath.Scheduler.Core.DataAccess;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.BackgroundTasks.DataAccess {
    public class SqlBackgroundTasksQueueStore
        : SqlBackgroundTasksQueueStore<BackgroundTaskInfo> {
        /// <summary>
        /// Passes every dependency to the base unchanged.
        /// </summary>
        public SqlBackgroundTasksQueueStore(IBackgroundTasksQueueConfig queueConfig, ISqlObject queueStoreObject, ISqlQueryExecutor queryExecutor, IUnitOfWorkFactory unitOfWorkFactory)
                : base(queueConfig, queueStoreObject, queryExecutor, unitOfWorkFactory) { }
    }

}
