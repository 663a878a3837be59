using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// A data migration run as a scheduled background task: each run moves what it can, and once
    /// the migration is finished the task's schedule is switched off.
    /// </summary>
    public abstract class BaseMigrationJob<TArgs> : IBackgroundTaskHandler<TArgs>
        where TArgs : BaseSystemJobArgs
    {
        public IUnitOfWorkManager UnitOfWorkManager { get; set; }

        public ILogger Logger { get; set; } = NullLogger.Instance;

        public async Task<BackgroundTaskResult> ExecuteAsync(TArgs args, IBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();
            using var _ = UiCancellationTokenProvider.SetCurrent(ct);

            if (!await IsMigrationFinishedAsync())
            {
                await ExecuteInternalAsync(args);
                if (!await IsMigrationFinishedAsync())
                {
                    return BackgroundTaskResult.Success(false);
                }
            }

            Logger.Info($"{GetType().Name}: the migration is finished.");
            return BackgroundTaskResult.DisableSchedule();
        }

        protected abstract Task<bool> IsMigrationFinishedAsync();

        protected abstract Task ExecuteInternalAsync(TArgs args);
    }
}
