/*
 * Wraps the scheduler's queue service for one task-info type, so it can run as an explicit
 * background worker and apply extra checks on enqueue. Start and Stop fire the async operations
 * without waiting, ExplicitStartAsync returns the start task, and WaitToStop blocks until stopping
 * completes. EnqueueAsync rejects tenant-scoped handlers that have no tenant id. When HTTP debug
 * tracing is on, it can lock the task to the current correlation id. Maintenance-mode updates are
 * skipped entirely while background tasks are disabled in options.
 */
using System; 
using System.Linq; 
using System.Threading; 
using System.Threading.Tasks; 
using Abp; 
using Abp.Dependency; 
using Abp.Threading; 
using Abp.Threading.BackgroundWorkers; 
using UiPath.Orchestrator.Configuration; 
using UiPath.Orchestrator.Core.Authorization; 
using UiPath.Orchestrator.Core.BackgroundWorkers; 
using UiPath.Orchestrator.Core.Model.MultiTenancy; 
using UiPath.Orchestrator.Core.Options; 
using UiPath.Orchestrator.Core.Settings; 
using UiPath.Orchestrator.Core.TestSupport; 
using UiPath.Orchestrator.Core.Web; 
using UiPath.Scheduler.Core; 
using UiPath.Scheduler.Core.BackgroundTasks; 
using Microsoft.Extensions.Options; 

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    public class UiBackgroundTasksService<T> : BackgroundTasksQueueService<T>, IUiBackgroundTasksService<T>, IExplicitBackgroundWorker
        where T : class, IBackgroundTaskInfo, new()
    {
        private readonly IOptions<BackgroundTasksOptions> _backgroundTasksOptions;
        private readonly Abp.Dependency.IIocResolver _iocResolver;
        private readonly ISettingsProvider _settingsProvider;

        public UiBackgroundTasksService(
            IBackgroundTasksQueueConfig queueConfig,
            IBackgroundTasksQueueStore queueStore,
            IBackgroundTasksRunnerService taskRunnerService,
            IUnitOfWorkFactory unitOfWorkFactory,
            IOptions<BackgroundTasksOptions> backgroundTasksOptions,
            Abp.Dependency.IIocResolver iocResolver,
            ISettingsProvider settingsProvider)
            : base(queueConfig, queueStore, taskRunnerService, unitOfWorkFactory)
        {
            _backgroundTasksOptions = backgroundTasksOptions;
            _iocResolver = iocResolver;
            _settingsProvider = settingsProvider;

            // Read once here, so the value is fixed for the lifetime of this instance.
            MaintenanceModeManagesServiceLifetime = _backgroundTasksOptions.Value.MaintenanceModeManagesServiceLifetime;
        }

        public void Start()
        {
            // The task is discarded, so the caller neither waits for nor sees the outcome of
            // starting. ExplicitStartAsync returns the task instead.
            _ = StartAsync();
        }

        public Task ExplicitStartAsync() => StartAsync();
        
        public void Stop()
        {
            _ = StopAsync();
        }

        public void WaitToStop()
        {
            // Does nothing when already disposed or not running. Otherwise it blocks the calling
            // thread through RunSync until StopAsync finishes.
            if (!IsDisposed && IsRunning)
            {
                Abp.Threading.AsyncHelper.RunSync(async () => await StopAsync());
            }
        }
        
        public override async Task<IBackgroundTaskInfo> EnqueueAsync<THandler>(object args, BackgroundTaskOptions options, CancellationToken ct = default)
        {
            if (!options.TenantId.HasValue())
            {
                // GetInterfaces also lists inherited interfaces, so handlers that get
                // ITenantBackgroundTaskHandler through a base type also require a tenant.
                if (typeof(THandler).GetInterfaces().Where(iType => iType == typeof(ITenantBackgroundTaskHandler)).Any())
                {
                    throw new ArgumentException($"TenantId is mandatory when enqueueing a background task for {typeof(THandler).Name}");
                }
            }

            if (_settingsProvider.IsUIPathHttpDebugTraceEnabled())
            {
                using (var debugTraceProvider = _iocResolver.ResolveAsDisposable<IDebugTraceValues>())
                {
                    // The debug value must parse as boolean true. A missing, unparsable or false
                    // value leaves the options unchanged.
                    if (debugTraceProvider.Object.TryGetValue("LockBackgroundTasksWithCorrelationId", out var s) &&
                        bool.TryParse(s, out var b) &&
                        b)
                    {
                        // Locks the task for one day under the current request's correlation id.
                        options = options.AsLocked(RequestContextProvider.Current.CorrelationId, TimeSpan.FromDays(1));
                    }
                }
            }

            return await base.EnqueueAsync<THandler>(args, options, ct);
        }

        public override async Task UpdateMaintenanceModeStateAsync(MaintenanceModeState maintenanceModeState, CancellationToken ct = default)
        {
            // When background tasks are disabled, the maintenance-mode change is dropped and the
            // base service is never told of it.
            if (!_backgroundTasksOptions.Value.Enabled)
            {
                return;
            }

            await base.UpdateMaintenanceModeStateAsync(maintenanceModeState, ct);
        }
    }
}
