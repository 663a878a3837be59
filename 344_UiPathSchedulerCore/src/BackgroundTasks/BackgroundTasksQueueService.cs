/*
 * Queues background tasks and runs a composite service made of acquisition, execution and recovery
 * sub-services, all built from the same queue config and store. Acquisition and execution also
 * share one ServiceState. Enqueueing checks the arguments against the handler and the task info
 * type T, serializes them, builds a T and stores it, then stamps the store's id on it. Starting,
 * executing, cancelling and cleanup each fan out to all three sub-services. Maintenance-mode
 * updates record the new state and, when lifetime management is on, stop or restart the whole
 * service, tracking this in a volatile flag.
 */
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Model;
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.Tracing;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// Non-generic variant that fixes T to BackgroundTaskInfo and passes every dependency to the
    /// generic base unchanged.
    /// </summary>
    public class BackgroundTasksQueueService : BackgroundTasksQueueService<BackgroundTaskInfo>
    {
        public BackgroundTasksQueueService(
          IBackgroundTasksQueueConfig queueConfig,
          IBackgroundTasksQueueStore queueStore,
          IBackgroundTasksRunnerService taskRunnerService,
          Transactions.IUnitOfWorkFactory unitOfWorkFactory)
            : base(queueConfig, queueStore, taskRunnerService, unitOfWorkFactory)
        {
        }
    }


    public class BackgroundTasksQueueService<T> : BaseRunnableService, IBackgroundTasksQueueService<T>, IMaintenanceModeChangeSubscriber
      where T : class, IBackgroundTaskInfo, new()
    {
        #region Props

        /// <summary>
        /// Shared with the acquisition and execution services; its maintenance state gates
        /// TriggerExecute, and it is disposed only after the sub-services in OnCleanup.
        /// </summary>
        public BackgroundTasksServiceState ServiceState { get; } = new BackgroundTasksServiceState();

        /// <summary>
        /// When false, maintenance updates are still recorded in ServiceState, but the service is
        /// neither stopped nor restarted.
        /// </summary>
        public bool MaintenanceModeManagesServiceLifetime { get; set; } = true;

        internal readonly BackgroundTasksQueueAcquisitionService _acquisitionService;
        internal readonly BackgroundTasksQueueExecutionService _executionService;
        internal readonly BackgroundTasksQueueRecoveryService _recoveryService;

        public IBackgroundTasksQueueConfig QueueConfig { get; }

        public IBackgroundTasksQueueStore QueueStore { get; }

        public IBackgroundTasksRunnerService TaskRunnerService { get; }

        public Transactions.IUnitOfWorkFactory UnitOfWorkFactory { get; }

        /// <summary>
        /// Every closed generic type reports the same name, that of the non-generic class.
        /// </summary>
        public override string ServiceName { get => nameof(BackgroundTasksQueueService); }

        #endregion

        #region Ctor.

        public BackgroundTasksQueueService(
            IBackgroundTasksQueueConfig queueConfig,
            IBackgroundTasksQueueStore queueStore,
            IBackgroundTasksRunnerService taskRunnerService,
            Transactions.IUnitOfWorkFactory unitOfWorkFactory)
        {
            QueueConfig = queueConfig;
            QueueStore = queueStore;
            TaskRunnerService = taskRunnerService;
            UnitOfWorkFactory = unitOfWorkFactory;

            // Only acquisition and execution receive ServiceState; recovery works from the config
            // and store alone.
            _acquisitionService = new BackgroundTasksQueueAcquisitionService(QueueConfig, QueueStore, ServiceState);
            _executionService = new BackgroundTasksQueueExecutionService(QueueConfig, QueueStore, ServiceState, TaskRunnerService, UnitOfWorkFactory);
            _recoveryService = new BackgroundTasksQueueRecoveryService(QueueConfig, QueueStore);
        }

        #endregion

        #region Background Queue Control

        public virtual async Task<IBackgroundTaskInfo> EnqueueAsync<THandler>(object args, BackgroundTaskOptions options = null, CancellationToken ct = default)
          where THandler : class, IBackgroundTaskHandler
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            var handlerInfo = new BackgroundTaskHandlerTypeInfo(typeof(THandler));

            // Arguments are validated against the handler and against T before anything is
            // serialized or sent to the store.
            handlerInfo.CheckArguments(args, typeof(T));

            // Null options become defaults, so CreateTaskInfo always receives an instance.
            if (options == null)
            {
                options = new BackgroundTaskOptions();
            }

            var taskName = new BackgroundTaskHandlerName<THandler>().Name;
            var serializedArgs = SerializationHelper.Serialize(args);
            var taskInfo = CreateTaskInfo(taskName, serializedArgs, options);

            // The id is assigned by the store, and SetId puts it on the same object that was
            // stored and is returned to the caller.
            var taskId = await QueueStore.EnqueueAsync(taskInfo, ct);
            taskInfo.SetId(taskId);

            return taskInfo;
        }

        //Note: It doesn't really influence any processing in-flight
        public virtual Task<bool> DeleteAsync(long taskId, CancellationToken ct = default)
        {
            return QueueStore.DeleteAsync(taskId, ct);
        }

        public virtual async Task<bool> UnlockAsync(long taskId, Guid serviceInstanceId, CancellationToken ct = default)
        {
            // A single-id array is released for this service instance, so n is the count the store
            // reports; any count above zero yields true.
            var n = await QueueStore.ReleaseAcquiredForExecutionAsync(new[] { taskId }, serviceInstanceId, ct);
            return 0 < n;
        }

        public virtual void TriggerExecute()
        {
            // Does nothing while the service is stopped or app-level maintenance is on; otherwise
            // it only wakes the acquisition service.
            if (!IsRunning || ServiceState.MaintenanceModeState.IsAppLevelMaintenanceEnabled)
            {
                return;
            }

            _acquisitionService.TriggerExecute();
        }

        public virtual Task<System.Collections.Generic.IEnumerable<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default)
        {
            return QueueStore.GetAcquiredTasksAsync(serviceInstanceId, ct);
        }

        public virtual Task<BackgroundTaskResult> ExecuteAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
        {
            // Runs the given task directly through the execution service, without going through
            // acquisition.
            return _executionService.InternalExecuteTaskAsync(task, ct);
        }

        public virtual Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default)
        {
            return QueueStore.GetTaskCountByCorrelationIdAsync(correlationId, ct);
        }

        #endregion

        /// <summary>
        /// True only while this service has stopped itself for app-level maintenance; it is passed
        /// to the state to decide whether a stop or start transition is due.
        /// </summary>
        private volatile bool _appLevelMaintenanceModeActive;
        public virtual async Task UpdateMaintenanceModeStateAsync(MaintenanceModeState maintenanceModeState, CancellationToken ct = default)
        {
            // Stored before the lifetime check, so TriggerExecute sees the new state even when
            // lifetime is not managed.
            ServiceState.MaintenanceModeState = maintenanceModeState;
            if (MaintenanceModeManagesServiceLifetime)
            {
                // The start check wins; completion is considered only when no stop is due.
                if (maintenanceModeState.ShouldStartAppLevelMaintenance(_appLevelMaintenanceModeActive))
                {
                    await InternalStartAppLevelMaintenanceMode(ct);
                }
                else if (maintenanceModeState.ShouldCompleteAppLevelMaintenance(_appLevelMaintenanceModeActive))
                {
                    await InternalCompleteAppLevelMaintenanceMode(ct);
                }
            }
        }

        #region Internal/protected methods

        protected virtual IBackgroundTaskInfo CreateTaskInfo(string handlerType, string arguments, BackgroundTaskOptions options)
        {
            // The new() constraint on T is what allows a fresh task info to be built here before
            // Initialize fills it.
            var task = new T();
            task.Initialize(QueueConfig, handlerType, arguments, options);
            return task;
        }

        protected override async Task InternalStartExecuteAsync(CancellationToken ct)
        {
            // The three sub-services start concurrently, and the flag is cleared only after all of
            // them have started.
            await Task.WhenAll(
                _acquisitionService.StartAsync(ct),
                _executionService.StartAsync(ct),
                _recoveryService.StartAsync(ct));

            // Any successful start clears the flag, so a later maintenance update can stop the
            // service again.
            _appLevelMaintenanceModeActive = false;
        }

        protected override Task OnExecuteAsync(CancellationToken ct)
        {
            //NOTE: This is for all service types
            return Task.WhenAll(
                _acquisitionService.ExecutorTask,
                _executionService.ExecutorTask,
                _recoveryService.ExecutorTask);
        }

        protected internal override void SetCanceled()
        {
            // During disposal the shared state is completed before the sub-services are cancelled.
            if (_disposing)
            {
                //Make sure no deadlock happens ever
                ServiceState.Complete();
            }

            _acquisitionService.SetCanceled();
            _executionService.SetCanceled();
            _recoveryService.SetCanceled();

            base.SetCanceled();
        }

        protected override void OnCleanup()
        {
            // The sub-services are disposed before the ServiceState they share.
            _acquisitionService.Dispose();
            _executionService.Dispose();
            _recoveryService.Dispose();
            ServiceState.Dispose();
            base.OnCleanup();
        }

        protected override string GetServiceInfo()
        {
            return this.GetServiceInfoForQueueConfig(QueueConfig);
        }

        protected virtual async Task<bool> InternalStartAppLevelMaintenanceMode(CancellationToken ct = default)
        {
            // The stop is wrapped so that a failure is logged rather than thrown; it counts only
            // if it completed successfully and returned true.
            var r = await ServiceStopAsync(ct).TryInvokeAsync(ct).LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while starting app level maintenance");
            if (r.IsCompletedSuccessfully && r.Result)
            {
                _logger.Info($"{GetServiceInfo()} shutdown due to app level maintenance");

                // Set only after a successful stop, so a failed stop leaves it false and a later
                // update can try again.
                _appLevelMaintenanceModeActive = true;

                return true;
            }

            return false;
        }

        protected virtual async Task<bool> InternalCompleteAppLevelMaintenanceMode(CancellationToken ct = default)
        {
            // Same pattern as the stop path; a failed restart keeps the flag set, so completion
            // can be retried.
            var r = await ServiceStartAsync(ct).TryInvokeAsync(ct).LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while completing app level maintenance");
            if (r.IsCompletedSuccessfully && r.Result)
            {
                _logger.Info($"{GetServiceInfo()} start due to app level maintenance complete");

                _appLevelMaintenanceModeActive = false;

                return true;
            }

            return false;
        }

        #endregion
    }
}
